namespace Daldevel.RemoteDesktopManager
{
    public enum ViewMode
    {
        Favorite,
        PasswordVault
    }
}
