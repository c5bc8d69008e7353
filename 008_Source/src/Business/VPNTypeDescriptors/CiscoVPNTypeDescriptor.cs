namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// Cisco AnyConnect VPN connections.
    /// </summary>
    public class CiscoVPNTypeDescriptor : DeviceVPNTypeDescriptor
    {
        public override VPNApplication Application => VPNApplication.Cisco;

        public override string Name => "Cisco AnyConnect";
    }
}
