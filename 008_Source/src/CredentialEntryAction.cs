namespace Daldevel.RemoteDesktopManager
{
    public enum CredentialEntryAction
    {
        INTERACTION_REQUIRED
    }
}
