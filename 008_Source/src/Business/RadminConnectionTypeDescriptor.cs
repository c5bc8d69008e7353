namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Radmin entry type.
    /// </summary>
    public class RadminConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Radmin;

        public override string Name => "Radmin";

        public override int DefaultPort => 4899;
    }
}
