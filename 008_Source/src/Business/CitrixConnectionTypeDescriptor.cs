namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Citrix ICA/HDX entry type.
    /// </summary>
    public class CitrixConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Citrix;

        public override string Name => "Citrix ICA/HDX";

        public override int DefaultPort => 1494;
    }
}
