using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The session entry-type catalogue under the names its services call.
    /// </summary>
    internal static partial class ConnectionTypeManager
    {
        public static ConnectionTypeDescriptor[] Descriptors
        {
            get { return ConnectionTypeDescriptors; }
        }

        public static ConnectionTypeDescriptor Find(Connection connection)
        {
            return GetConnectionTypeDescriptor(connection);
        }

        public static ConnectionTypeDescriptor Find(ConnectionType connectionType, string connectionSubType)
        {
            return GetConnectionTypeDescriptor(connectionType, connectionSubType);
        }

        public static string GetParameterValue(Connection connection)
        {
            return GetParameter(connection);
        }

        public static bool GetHostHasPromptForCredentials(Connection connection)
        {
            return connection != null && (connection.PromptCredentials || connection.Credentials.PromptForCredential || connection.Credentials.PromptForPassword);
        }

        public static string GetTypeID(Connection connection)
        {
            if (connection == null)
                return null;

            return GetTypeID(connection.ConnectionType, connection.ConnectionSubType);
        }

        public static string GetTypeID(ConnectionType connectionType, string connectionSubType)
        {
            return GetTypeName(connectionType, connectionSubType);
        }

        public static bool SupportFullScreen(ConnectionType connectionType, string connectionSubType)
        {
            return SupportFullscreen(connectionType, connectionSubType);
        }

        public static bool SupportLogOff(ConnectionType connectionType, string connectionSubType)
        {
            return SupportLogoff(connectionType, connectionSubType);
        }

        public static bool SupportUserSettings(ConnectionType connectionType, string connectionSubType)
        {
            ConnectionTypeDescriptor desc = GetConnectionTypeDescriptor(connectionType, connectionSubType);
            return desc != null ? desc.SupportUserSettings : false;
        }

        public static bool IsMacroSupported(Connection connection)
        {
            return connection.IsSession && GetConnectionTypeDescriptor(connection) != null;
        }

        public static ConnectionLogCloseMode GetModeSendCloseActionLogAudit(ConnectionType connectionType, string connectionSubType)
        {
            return SupportLogCloseExternal(connectionType, connectionSubType);
        }

        public static string ExtractHostName(Connection connection)
        {
            return GetHost(connection);
        }

        public static string ExtractUrl(Connection connection)
        {
            return GetUrl(connection);
        }

        public static string ExtractUserName(Connection connection, bool applyCredentials)
        {
            return GetHostUserName(connection, applyCredentials);
        }

        public static string ExtractPassword(Connection connection, bool applyCredentials)
        {
            return GetHostPassword(connection, applyCredentials);
        }

        public static string ExtractDomain(Connection connection, bool applyCredentials)
        {
            return GetHostDomain(connection, applyCredentials);
        }

        public static CredentialInfo ExtractCredentials(Connection connection, bool resolve)
        {
            return GetHostCredential(connection, resolve);
        }

        public static DataConnectionString ExtractDataConnectionString(Connection connection, bool applyCredentials)
        {
            return GetConnectionString(connection, applyCredentials);
        }

        public static DataPrivateKey ExtractDataPrivateKey(Connection connection, bool applyCredentials)
        {
            return GetPrivateKey(connection, applyCredentials);
        }
    }
}
