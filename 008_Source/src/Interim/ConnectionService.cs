using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The members of ConnectionService (Source/Daldevel.RemoteDesktopManager/Services/Providers/ConnectionService.cs) that the built files call.
    /// </summary>
    public class ConnectionService : IConnectionService
    {
        public string ServiceName => "Connection Service";

        public Business.DataSources.BaseConnectionDataSource DataSource { get { return ConnectionManager.DataSource; } }

        public bool RefreshConnections()
        {
            return ConnectionManager.RefreshConnections();
        }
    }
}
