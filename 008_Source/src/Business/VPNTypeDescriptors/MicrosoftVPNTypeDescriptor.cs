namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// The VPN connections of the device's own VPN client.
    /// </summary>
    public class MicrosoftVPNTypeDescriptor : DeviceVPNTypeDescriptor
    {
        public override VPNApplication Application => VPNApplication.Microsoft;

        public override string Name => "Microsoft VPN";
    }
}
