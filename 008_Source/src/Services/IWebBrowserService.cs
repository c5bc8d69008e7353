using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Builds web addresses and opens them in a web browser.
    /// </summary>
    public interface IWebBrowserService : IService
    {
        string ExtractUrl(string url);

        string InsertBasicAuthentication(string url, string userName, string domain, string password, bool urlEncode);

        ConnectionResult OpenBrowser(string url);

        ConnectionResult OpenBrowser(string url, WebBrowserApplication application);

        ConnectionResult OpenBrowser(Connection connection, WebConnection webConnection, string url, WebBrowserApplication webBrowserApplication, OpenConnectionMode openConnectionMode);

        ConnectionResult OpenBrowserDefault(string url);
    }
}
