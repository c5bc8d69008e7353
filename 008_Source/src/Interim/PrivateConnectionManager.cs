using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of PrivateConnectionManager (_bin/Daldevel.Managers.cs) that the entry manager calls: no private vault is open here.
    /// </summary>
    public static class PrivateConnectionManager
    {
        public static bool IsCurrent => false;

        public static bool IsSupported => false;

        public static BaseConnectionDataSource PrivateDataSource => null;

        public static Connection[] Connections => new Connection[0];

        public static Connection[] ConnectionsCache => new Connection[0];

        public static void AddConnection(Connection connection)
        {
        }

        public static Connection FindConnection(string connectionId)
        {
            return null;
        }

        public static Connection FindConnection(Guid connectionId, string groupMain = null)
        {
            return null;
        }

        public static string FindConnectionIDByName(string name, bool checkGlobalAvailability = false)
        {
            if (!IsSupported)
            {
                return null;
            }

            Connection connection = ConnectionsCache.FirstOrDefault(c => string.Equals(c.Name, name ?? string.Empty, StringComparison.OrdinalIgnoreCase));
            return connection == null ? null : connection.ID.ToString();
        }
    }
}
