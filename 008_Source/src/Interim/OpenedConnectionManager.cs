using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of OpenedConnectionManager (Services.Android/Managers/OpenedConnectionManager.cs) that the entry manager calls: the sessions opened.
    /// </summary>
    public static class OpenedConnectionManager
    {
        private static readonly List<ConnectionWatcher> watchers = new List<ConnectionWatcher>();

        public static void AddOpenedConnection(ConnectionWatcher connectionWatcher)
        {
            watchers.Add(connectionWatcher);
        }

        public static ConnectionWatcher Find(Guid id)
        {
            return watchers.FirstOrDefault(w => w.ConnectionResult.Connection?.ID == id);
        }

        public static bool IsOpened(Connection connection)
        {
            return connection != null && Find(connection.ID) != null;
        }

        public static void Close(SessionID sessionID)
        {
            watchers.RemoveAll(w => w.ConnectionResult.Connection != null && Equals(SessionID.FromConnection(w.ConnectionResult.Connection), sessionID));
        }

        public static bool Focus(Guid id, ConnectionType connectionType, string groupName)
        {
            return Find(id) != null;
        }

        public static void UpdateConnectionInfo(Connection connection)
        {
            foreach (var watcher in watchers.Where(w => w.ConnectionResult.Connection?.ID == connection.ID))
            {
                watcher.ConnectionResult.Connection = connection;
            }
        }
    }
}
