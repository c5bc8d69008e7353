namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// A jump host entry, opened first, through which the entry is reached.
    /// </summary>
    public class JumpHostVPNTypeDescriptor : EntryVPNTypeDescriptor
    {
        public override VPNApplication Application => VPNApplication.JumpHost;

        public override string Name => "Jump host";
    }
}
