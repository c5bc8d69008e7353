/*
 * Builds URLs with embedded basic-auth credentials and launches web pages.
 * InsertBasicAuthentication rebuilds a URL from its scheme, host, port, path and query, with the
 * user name and password inserted. The OpenBrowser overloads all funnel into the five-argument
 * version. That version checks that the chosen browser is installed, picks command-line arguments
 * for it and starts the process, returning a ConnectionResult only when a Connection was supplied.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Diagnostics;
using System.Web;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class WebBrowserService : IWebBrowserService
    {
        /// <summary>
        /// Application names passed to the installation-path lookup and shown in the not-found
        /// message.
        /// </summary>
        private const string Firefox = "Firefox";
        private const string GoogleChrome = "Google Chrome";
        private const string Opera = "Opera";
        private const string Safari = "Safari";
        
        public WebBrowserService()
        {

        }

        public string ServiceName
        {
            get { return "WebBrowserService"; }
        }

        public string ExtractUrl(string url)
        {
            return WebBrowserManager.ExtractUrl(url);
        }

        /// <summary>
        /// The URL comes back unchanged when the user name or password is empty, or when it cannot
        /// be parsed as an absolute URI; in that second case the error is logged.
        /// </summary>
        public string InsertBasicAuthentication(string url, string userName, string domain, string password, bool urlEncode)
        {
            if (String.IsNullOrEmpty(userName) || String.IsNullOrEmpty(password))
                return url;


            Uri u;
            try
            {
                u = new Uri(url);
            }
            catch (UriFormatException ex)
            {
                Kernel.LogService.LogError(ex);
                return url;
            }

            string output;

            if (urlEncode || !String.IsNullOrEmpty(domain))
            {
                if (!String.IsNullOrEmpty(domain))
                {
                    userName = domain + @"\" + userName;
                }
                // Only the scheme and host are taken here, so any fragment or credentials already
                // in the URL are not carried over.
                output = String.Format(@"{0}://{1}:{2}@{3}", u.Scheme, HttpUtility.UrlEncode(userName), HttpUtility.UrlEncode(password), u.Host);
            }
            else
            {
                output = String.Format(@"{0}://{1}:{2}@{3}", u.Scheme, userName, password, u.Host);
            }

            // The port is added only when it is not the scheme's default: https on 8443 adds
            // :8443, while https on 443 adds nothing.
            if (!u.IsDefaultPort)
                output += ":" + u.Port;

            output += u.PathAndQuery;

            return output;
        }

        public ConnectionResult OpenBrowser(string url)
        {
            return OpenBrowser(null, null, url, OptionManager.Options.DefaultWebBrowserApplication, OpenConnectionMode.Normal);
        }

        public ConnectionResult OpenBrowser(string url, WebBrowserApplication application)
        {
            return OpenBrowser(null, null, url, application, OpenConnectionMode.Normal);
        }

        /// <summary>
        /// Returns null for an empty URL, a missing browser or any exception, and also whenever
        /// connection is null, even after a successful launch.
        /// </summary>
        public ConnectionResult OpenBrowser(Connection connection, WebConnection webConnection, string url, WebBrowserApplication webBrowserApplication, OpenConnectionMode openConnectionMode)
        {
            if (String.IsNullOrEmpty(url))
                return null;

            try
            {
                // The process started is always explorer.exe. The browser choice only changes the
                // argument prefix, and the looked-up path i serves only as an existence check.
                string app = "explorer.exe";
                string args = url;

                string browserArgs = String.Empty;
                String i;

                switch (webBrowserApplication)
                {
                    case WebBrowserApplication.Safari:
                        browserArgs = "-g ";
                        break;
                    case WebBrowserApplication.Firefox:
                        i = Kernel.InstallationPathService.GetFullPathForApplication(Firefox);
                        // A path counts as missing when it is null, blank or contains a percent
                        // sign; the user then sees an error and nothing starts.
                        if (String.IsNullOrEmpty(i) || i.Trim().Length == 0 || i.Contains("%"))
                        {
                            Kernel.UIService.ShowErrorMessage(String.Format(Properties.MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, Firefox), false);
                            return null;
                        }
                        browserArgs = @"-new-tab ";
                        break;
                    case WebBrowserApplication.Chrome:
                        i = Kernel.InstallationPathService.GetFullPathForApplication(GoogleChrome);
                        if (String.IsNullOrEmpty(i) || i.Trim().Length == 0 || i.Contains("%"))
                        {
                            Kernel.UIService.ShowErrorMessage(String.Format(Properties.MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, GoogleChrome), false);
                            return null;
                        }
                        browserArgs = @"-new-tab ";
                        break;
                    case WebBrowserApplication.Opera:
                        i = Kernel.InstallationPathService.GetFullPathForApplication(Opera);
                        if (String.IsNullOrEmpty(i) || i.Trim().Length == 0 || i.Contains("%"))
                        {
                            Kernel.UIService.ShowErrorMessage(String.Format(Properties.MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, Opera), false);
                            return null;
                        }
                        browserArgs = @"-newtab -noraise ";
                        break;
                }

                UriBuilder auri = new UriBuilder(args);
                Process process = Process.Start(app, browserArgs + auri.Uri.AbsoluteUri);

                if (connection == null)
                {
                    return null;
                }
                else
                {
                    return new ConnectionResult(ConnectionType.WebBrowser, connection, openConnectionMode, process);
                }
            }
            catch (Exception ex)
            {
                Kernel.LogService.LogInfo(ex.ToString());
                Kernel.UIService.ShowErrorMessage(string.Format(Properties.MsgResources.UnableToExecuteTheWebBrowserX, url), false);
                return null;
            }
        }

        /// <summary>
        /// The literal 0 converts to the zero value of WebBrowserApplication, so no listed browser
        /// case applies unless one of them has that value.
        /// </summary>
        public ConnectionResult OpenBrowserDefault(string url)
        {
            return OpenBrowser(null, null, url, 0, OpenConnectionMode.Normal);
        }
    }
}
