using System.Net;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The member of ProxyManager (rdm/Business/ProxyManager.cs) that the team-server manager and the text-message
    /// sender call. The options hold no proxy settings yet, so the default one applies: the system's proxy, with the
    /// user's own credentials.
    /// </summary>
    public static class ProxyManager
    {
        public static void ApplyProxy(WebClient client)
        {
            if (client == null)
            {
                return;
            }

            client.UseDefaultCredentials = true;
        }
    }
}
