namespace Daldevel.RemoteDesktopManager.Business
{
    public enum OverrideMode
    {
        Local,
        Credential,
        CredentialSource,
        Global,
        LocalThenGlobal,
        ManualOverrideBeforePrepare,
        UseOverride,
        UserName,
        Combine = LocalThenGlobal
    }
}
