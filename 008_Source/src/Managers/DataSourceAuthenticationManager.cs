using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The credentials kept for a data source's log-in.
    /// </summary>
    public static class DataSourceAuthenticationManager
    {
        /// <summary>
        /// Forgets the credentials kept for the data source, so that the next log-in asks them again.
        /// </summary>
        public static void Logoff(BaseConnectionDataSource dataSource)
        {
            DataSourceManager.RemovePowerShellCredentials(dataSource.ID.ToString());
        }
    }
}
