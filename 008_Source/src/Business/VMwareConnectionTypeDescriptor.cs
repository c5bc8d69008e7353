namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The VMware entry type.
    /// </summary>
    public class VMwareConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Vmware;

        public override string Name => "VMware";

        public override int DefaultPort => 443;
    }
}
