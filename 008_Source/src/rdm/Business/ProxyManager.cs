/*
 * Configures outgoing HTTP objects from the proxy section of the application options. Each
 * ApplyProxy overload reads the configured setting type and assigns either the system proxy or a
 * custom proxy. The custom proxy is built from the configured address, port and bypass list, and
 * both proxy builders attach credentials from GetWebCredential. The overloads log and swallow any
 * exception, so a failure leaves the object with whatever had been set before it.
 */
using System;
using System.Net;
using System.Web.Services.Protocols;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class ProxyManager
    {
        public static void ApplyProxy(WebRequest request)
        {
            if (request == null)
            {
                return;
            }

            try
            {
                // System uses the operating system proxy plus default credentials. IE leaves the
                // proxy untouched and only enables default credentials. Custom assigns the
                // configured proxy. Any other setting type leaves the request as it was.
                switch (OptionManager.Options.DefaultProxy.ProxySettingType)
                {
                    case ProxySettingType.System:
                        request.Proxy = GetDefaultWebProxy();
                        request.UseDefaultCredentials = true;
                        break;
                    case ProxySettingType.IE:
                        request.UseDefaultCredentials = true;
                        break;
                    case ProxySettingType.Custom:
                        request.Proxy = GetCustomWebProxy();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        public static void ApplyProxy(WebClient client)
        {
            if (client == null)
            {
                return;
            }

            try
            {
                switch (OptionManager.Options.DefaultProxy.ProxySettingType)
                {
                    case ProxySettingType.System:
                        client.Proxy = GetDefaultWebProxy();
                        client.UseDefaultCredentials = true;
                        break;
                    case ProxySettingType.IE:
                        client.UseDefaultCredentials = true;
                        break;
                    case ProxySettingType.Custom:
                        client.Proxy = GetCustomWebProxy();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        public static void ApplyProxy(HttpWebClientProtocol webServices)
        {
            if (webServices == null)
            {
                return;
            }

            try
            {
                // This overload for SOAP clients has no IE case and never sets
                // UseDefaultCredentials, so only System and Custom change the client.
                switch (OptionManager.Options.DefaultProxy.ProxySettingType)
                {
                    case ProxySettingType.System:
                        webServices.Proxy = GetDefaultWebProxy();
                        break;
                    case ProxySettingType.Custom:
                        webServices.Proxy = GetCustomWebProxy();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        public static IWebProxy GetCustomWebProxy()
        {
            // The host string combines the configured address and port via
            // BusinessHelper.AddPortToHost before it is handed to WebProxy.
            string host = BusinessHelper.AddPortToHost(OptionManager.Options.DefaultProxy.Address,
                        OptionManager.Options.DefaultProxy.Port);

            IWebProxy proxy;
            if (!string.IsNullOrEmpty(OptionManager.Options.DefaultProxy.BypassList))
            {
                // The list is split on commas with empty entries kept, so "a,,b" gives three
                // entries, one of them empty. WebProxy treats each entry as a regular expression
                // for addresses that bypass the proxy.
                var proxyBypassList = OptionManager.Options.DefaultProxy.BypassList.Split(new string[] { "," }, StringSplitOptions.None);
                proxy = new WebProxy(host, OptionManager.Options.DefaultProxy.BypassOnLocal, proxyBypassList);
            }
            else
            {
                proxy = new WebProxy(host, OptionManager.Options.DefaultProxy.BypassOnLocal);
            }
            /*
             * When using Custom proxy you pass the credential to the proxy object
             */
            proxy.Credentials = GetWebCredential();
            return proxy;
        }

        public static IWebProxy GetDefaultWebProxy()
        {
            // GetSystemWebProxy picks up the proxy from the system settings of the current user;
            // credentials are then attached the same way as for a custom proxy.
            IWebProxy proxy = WebRequest.GetSystemWebProxy();
                        
            proxy.Credentials = GetWebCredential();
            return proxy;
        }

        private static NetworkCredential GetWebCredential()
        {
            NetworkCredential credential;
            // With UseSpecificCredential set, the domain, user name and password come from the
            // options. Otherwise the default network credentials of the current security context
            // are used.
            if (OptionManager.Options.DefaultProxy.UseSpecificCredential)
            {
                credential = new NetworkCredential();
                credential.Domain = OptionManager.Options.DefaultProxy.Domain;
                credential.UserName = OptionManager.Options.DefaultProxy.UserName;
                credential.Password = OptionManager.Options.DefaultProxy.Password;
            }
            else
            {
                credential = CredentialCache.DefaultNetworkCredentials; 
            }
            return credential;
        }

       
    }
}
