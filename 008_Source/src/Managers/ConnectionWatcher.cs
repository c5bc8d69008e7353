using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// An opened session followed until it closes, with the VPN opened for it.
    /// </summary>
    public class ConnectionWatcher
    {
        public ConnectionWatcher(ConnectionResult connectionResult, VpnResult vpnResult)
        {
            ConnectionResult = connectionResult;
            VpnResult = vpnResult;
        }

        public ConnectionResult ConnectionResult { get; }

        public VpnResult VpnResult { get; }
    }
}
