using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// The actions on entries that the phone's screens carry out; on the console they run on the current data source.
    /// </summary>
    public sealed class ConsoleActionService : IActionService
    {
        public string ServiceName => "Action Service";

        public void RefreshConnections(bool reload, bool keepSelection, bool forceRefresh = false, Connection selectedConnection = null)
        {
            if (reload)
            {
                ConnectionManager.RefreshConnections();
            }
        }

        public bool CanEdit(Connection connection)
        {
            return SecurityManager.EnableEdit(connection);
        }
    }
}
