using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of MigrationConnectionManager (Managers/MigrationConnectionManager.cs) that the entry manager calls.
    /// </summary>
    public static class MigrationConnectionManager
    {
        public static void MigrateConnection(BaseConnectionDataSource dataSource, Connection connection)
        {
        }

        public static bool MigrateDataSource(BaseConnectionDataSource dataSource, Connection root, Connection[] connections)
        {
            return false;
        }
    }
}
