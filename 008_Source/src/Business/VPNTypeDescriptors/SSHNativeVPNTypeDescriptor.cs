namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// An SSH tunnel opened as the VPN of the entry.
    /// </summary>
    public class SSHNativeVPNTypeDescriptor : DeviceVPNTypeDescriptor
    {
        public override VPNApplication Application => VPNApplication.SSHNative;

        public override string Name => "SSH tunnel";
    }
}
