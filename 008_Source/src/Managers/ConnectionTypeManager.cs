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
    }
}
