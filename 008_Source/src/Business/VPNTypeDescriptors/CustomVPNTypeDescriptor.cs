namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// A VPN opened by a client application the user names.
    /// </summary>
    public class CustomVPNTypeDescriptor : DeviceVPNTypeDescriptor
    {
        public override VPNApplication Application => VPNApplication.CustomVPN;

        public override string Name => "Custom VPN";
    }
}
