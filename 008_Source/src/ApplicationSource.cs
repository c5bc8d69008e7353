namespace Daldevel.RemoteDesktopManager
{
    public enum ApplicationSource
    {
        RemoteDesktopManager,
        PasswordVaultManager
    }
}
