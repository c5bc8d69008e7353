namespace Daldevel.RemoteDesktopManager.Business
{
    public enum UserHasAccessMode
    {
        Default,
        Vault
    }
}
