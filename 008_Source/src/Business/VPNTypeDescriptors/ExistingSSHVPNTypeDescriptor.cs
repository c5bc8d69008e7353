namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// An SSH tunnel entry, opened first, serves as the VPN.
    /// </summary>
    public class ExistingSSHVPNTypeDescriptor : EntryVPNTypeDescriptor
    {
        public override VPNApplication Application => VPNApplication.ExistingSSH;

        public override string Name => "Existing SSH tunnel";
    }
}
