namespace Daldevel.RemoteDesktopManager
{
    public enum WebBrowserSubApplication
    {
        FIREFOX
    }
}
