using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Which family an entry belongs to, from its type.
    /// </summary>
    public static class ConnectionDefinitionManager
    {
        public static bool IsGroupType(Connection connection, bool includeVirtual = false)
        {
            return connection != null && (connection.ConnectionType == ConnectionType.Group || (includeVirtual && connection.ConnectionType == ConnectionType.VirtualGroup));
        }

        public static bool IsVPNType(Connection connection, bool strict = false)
        {
            return connection != null && connection.ConnectionType == ConnectionType.VPN;
        }

        public static bool IsContactType(Connection connection, bool strict = false)
        {
            return connection != null && connection.ConnectionType == ConnectionType.Contact;
        }

        public static bool IsCredentialType(Connection connection, bool strict = false)
        {
            return connection != null && connection.ConnectionType == ConnectionType.Credential;
        }

        public static bool IsDataEntryType(Connection connection, bool strict = false)
        {
            return connection != null && connection.ConnectionType == ConnectionType.DataEntry;
        }

        public static bool IsDocumentType(Connection connection, bool strict = false)
        {
            return connection != null && connection.ConnectionType == ConnectionType.Document;
        }

        public static bool IsSessionScriptToolType(Connection connection, bool strict = false)
        {
            return connection != null && connection.ConnectionType == ConnectionType.SessionTool;
        }

        public static bool IsSessionType(Connection connection, bool strict = false)
        {
            return connection != null && connection.IsSession;
        }

        public static BrowserExtensionMetaData GetBrowserExtensionMetaData(Connection connection)
        {
            return connection == null ? null : new BrowserExtensionMetaData { Url = GetUrl(connection) };
        }

        public static string GetHost(Connection connection)
        {
            return connection == null ? null : ConnectionManager.ExtractHostName(connection, false);
        }

        public static string GetUrl(Connection connection)
        {
            return connection == null ? null : ConnectionManager.ExtractUrl(connection, false);
        }

        public static System.Guid DefaultRepositoryID { get; } = new System.Guid("00000000-0000-0000-0000-000000000001");
    }
}
