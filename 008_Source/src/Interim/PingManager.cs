using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of PingManager (Daldevel.RemoteDesktopManager/Managers/PingManager.cs) that the entry manager calls. No host is pinged here: only the ones of this machine answer.
    /// </summary>
    public static class PingManager
    {
        public static bool CanCheckIsOnline(Connection connection)
        {
            return false;
        }

        public static bool IsOnline(Connection connection)
        {
            return IsLocal(connection.Host);
        }

        public static bool IsOnline(IsOnlineParameter parameters)
        {
            return IsLocal(parameters.Host);
        }

        public static string GetHostName(Connection connection)
        {
            return GetHostName(connection.Host, false);
        }

        public static string GetHostName(string host, bool showErrorMessage)
        {
            return host;
        }

        public static string IsOnlineAlternateHostList(Connection connection, IEnumerable<string> alternateHostList, PingConnectionMethod method)
        {
            return alternateHostList.FirstOrDefault(IsLocal);
        }

        /// <summary>
        /// The servers the app reaches here are on this machine, whose network is always up.
        /// </summary>
        public static bool IsNetworkAvailable => true;

        public static bool HasActiveInternetConnection => IsNetworkAvailable;

        private static bool IsLocal(string host)
        {
            return host == "127.0.0.1" || string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase);
        }
    }
}
