namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogMeInConnection
    {
        public WebBrowserApplication WebBrowserApplication { get; set; }
    }
}
