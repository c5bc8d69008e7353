namespace Daldevel.RemoteDesktopManager
{
    public enum WebBrowserApplication
    {
        INTERNAL,
        Safari,
        Firefox,
        Chrome,
        Opera
    }
}
