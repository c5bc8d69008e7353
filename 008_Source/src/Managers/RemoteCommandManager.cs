using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Where the commands of an entry run.
    /// </summary>
    public static class RemoteCommandManager
    {
        /// <summary>
        /// Whether a command of the entry runs on the server of its data source (the current one when none is given)
        /// rather than on this machine.
        /// </summary>
        public static bool CommandWillBeExecutedRemotely(Connection connection, BaseConnectionDataSource dataSource)
        {
            if (connection == null)
            {
                return false;
            }

            dataSource = dataSource ?? ConnectionManager.DataSource;
            return dataSource != null && dataSource.SupportRemoteCommandsThroughDataSource;
        }
    }
}
