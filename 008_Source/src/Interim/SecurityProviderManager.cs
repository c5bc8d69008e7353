using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of SecurityProviderManager that the entry manager calls: the provider that encrypts the entries.
    /// </summary>
    public static class SecurityProviderManager
    {
        private static SecurityProvider provider;

        public static SecurityProvider Provider => provider ?? (provider = new SecurityProvider());

        public static void Clear()
        {
            provider = null;
        }

        public static bool IsUsingOfflineCache => false;

        public static ISecurityProvider[] Providers => new ISecurityProvider[] { Provider };
    }
}
