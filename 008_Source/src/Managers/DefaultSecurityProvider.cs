using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The security provider a new data source starts with: the data source's own encryption only.
    /// </summary>
    public class DefaultSecurityProvider : NoSecurityProvider
    {
        public static new string ProviderName => "Default";

        public override string Description => "The entries are protected by the data source's own encryption.";

        public override string Name => ProviderName;
    }
}
