namespace Daldevel.RemoteDesktopManager.Business
{
    public enum OverrideMode
    {
        Local,
        Combine,
        Credential,
        CredentialSource,
        Global,
        LocalThenGlobal,
        ManualOverrideBeforePrepare,
        UseOverride,
        UserName
    }
}
