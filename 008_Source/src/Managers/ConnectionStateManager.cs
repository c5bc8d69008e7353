using Daldevel.RemoteDesktopManager.Business.Results;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The check-out and lock states of the entries of the current data source.
    /// </summary>
    public static class ConnectionStateManager
    {
        public static ConnectionStateInformation[] ConnectionStateInformations => ConnectionManager.DataSource?.State?.GetAllConnectionStates();
    }
}
