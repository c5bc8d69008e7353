using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Keeps which data sources are signed in; logging off forgets one.
    /// </summary>
    public static class DataSourceAuthenticationManager
    {
        private static readonly HashSet<string> authenticated = new HashSet<string>();

        public static bool IsAuthenticated(BaseConnectionDataSource dataSource)
        {
            lock (authenticated)
            {
                return dataSource != null && authenticated.Contains(dataSource.ID.ToString());
            }
        }

        public static void Logoff(BaseConnectionDataSource dataSource)
        {
            lock (authenticated)
            {
                authenticated.Remove(dataSource.ID.ToString());
            }
        }
    }
}
