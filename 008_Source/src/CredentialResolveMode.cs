namespace Daldevel.RemoteDesktopManager
{
    public enum CredentialResolveMode
    {
        Standard,
        ALL,
        FromVPNPreferences,
        FullResolve,
        NoPromptNoResolveVariables,
        NonInteractive,
        QuickConnect,
        Resolve,
        ResolveIfExist,
        ResolveSubstitution,
        Single
    }
}
