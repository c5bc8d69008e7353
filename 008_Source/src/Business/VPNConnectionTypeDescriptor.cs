namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The VPN entry type.
    /// </summary>
    public class VPNConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.VPN;

        public override string Name => "VPN";
    }
}
