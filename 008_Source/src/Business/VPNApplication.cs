namespace Daldevel.RemoteDesktopManager.Business
{
    public enum VPNApplication
    {
        Default,
        CustomVPN,
        ExistingGateway,
        ExistingGlobalSession,
        ExistingSession,
        ExistingSessionFromConnection,
        FromPackageOrGroup,
        Offline,
        OpenVPN,
        OpenVPN_CE,
        PulseSecure,
        Microsoft,
        Cisco,
        SonicWall,
        Apple,
        JumpHost,
        ExistingSSH,
        SSHNative,
        AddOn
    }
}
