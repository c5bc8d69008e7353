namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The VMware Remote Console entry type.
    /// </summary>
    public class VMRCConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.VmRc;

        public override string Name => "VMware Remote Console";

        public override int DefaultPort => 902;
    }
}
