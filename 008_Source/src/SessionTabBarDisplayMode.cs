namespace Daldevel.RemoteDesktopManager
{
    public enum SessionTabBarDisplayMode
    {
        ShowAll
    }
}
