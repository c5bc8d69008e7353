using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The status of an entry (disabled, locked, warning, expired...).
    /// </summary>
    public static class ConnectionStatusManager
    {
        public const string Disabled = "Disabled";

        public const string Locked = "Locked";

        public const string Warning = "Warning";

        public const string Expired = "#EXPIRED#";

        public static bool IsDefault(Connection connection)
        {
            return string.IsNullOrEmpty(connection.Status);
        }

        public static bool IsDefault(string status)
        {
            return string.IsNullOrEmpty(status);
        }

        public static bool IsDisabled(Connection connection)
        {
            return Is(connection.Status, Disabled);
        }

        public static bool IsLocked(Connection connection)
        {
            return Is(connection.Status, Locked);
        }

        /// <summary>
        /// Whether the entry is locked by a user other than the one named.
        /// </summary>
        public static bool IsLocked(Connection connection, string userName)
        {
            return IsLocked(connection) && !string.Equals(connection.StatusLockedBy, userName, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsWarning(Connection connection)
        {
            return Is(connection.Status, Warning);
        }

        public static bool IsExpired(Connection connection)
        {
            return Is(connection.Status, Expired) || connection.MetaInformation.IsExpired;
        }

        public static ConnectionStatusBehavior GetConnectionStatusBehavior(Connection connection)
        {
            return IsLocked(connection) ? ConnectionStatusBehavior.Lock : ConnectionStatusBehavior.Default;
        }

        public static string GetConnectionStatusText(string status)
        {
            return IsDefault(status) ? "Default" : status;
        }

        public static string GetConnectionStatusDefaultMessage(string status)
        {
            return string.Format(MsgResources.ThisSessionCantBeOpenedWithTheStatus, GetConnectionStatusText(status));
        }

        private static bool Is(string status, string id)
        {
            return string.Equals(status, id, StringComparison.OrdinalIgnoreCase);
        }
    }
}
