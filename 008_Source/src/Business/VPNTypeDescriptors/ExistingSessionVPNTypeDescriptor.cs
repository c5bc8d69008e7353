namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// Another entry, opened first, serves as the VPN.
    /// </summary>
    public class ExistingSessionVPNTypeDescriptor : EntryVPNTypeDescriptor
    {
        public override VPNApplication Application => VPNApplication.ExistingSession;

        public override string Name => "Existing session";
    }
}
