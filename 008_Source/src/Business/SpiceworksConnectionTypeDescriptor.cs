namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Spiceworks entry type.
    /// </summary>
    public class SpiceworksConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Spiceworks;

        public override string Name => "Spiceworks";

        public override bool HostIsUrl => true;
    }
}
