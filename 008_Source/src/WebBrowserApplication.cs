namespace Daldevel.RemoteDesktopManager
{
    public enum WebBrowserApplication
    {
        INTERNAL
    }
}
