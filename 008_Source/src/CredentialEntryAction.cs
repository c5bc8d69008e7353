namespace Daldevel.RemoteDesktopManager
{
    public enum CredentialEntryAction
    {
        INTERACTION_REQUIRED,
        Inherited,
        ApplyEntry,
        Skip,
        Normal,
        ForcedResolve,
        FullCredentialResolve
    }
}
