namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// The VPN connections of an Apple device's VPN client.
    /// </summary>
    public class AppleVPNTypeDescriptor : DeviceVPNTypeDescriptor
    {
        public override VPNApplication Application => VPNApplication.Apple;

        public override string Name => "Apple VPN";
    }
}
