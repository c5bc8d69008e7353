using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The registry of ConnectionType entry types (Managers/ConnectionTypeManager.cs holds the full registry).
    /// </summary>
    public static class ConnectionTypeManager
    {
        public static ConnectionTypeDescriptor[] Descriptors { get; } = Enum.GetValues(typeof(ConnectionType)).Cast<ConnectionType>().Select(t => (ConnectionTypeDescriptor)new EnumTypeDescriptor(t)).ToArray();

        public static ConnectionTypeDescriptor GetConnectionTypeDescriptor(ConnectionType connectionType, string connectionSubType)
        {
            return Descriptors.FirstOrDefault(d => d.ConnectionType == connectionType);
        }

        public static ConnectionLogCloseMode GetModeSendCloseActionLogAudit(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionLogCloseMode.None;
        }

        public static bool IsMacroSupported(Connection connection)
        {
            return connection.IsSession;
        }

        public static string ExtractHostName(Connection connection)
        {
            return connection.Host;
        }

        public static string ExtractUrl(Connection connection)
        {
            return connection.Host;
        }

        public static string ExtractUserName(Connection connection, bool applyCredentials)
        {
            return connection.HostUserName;
        }

        public static string ExtractPassword(Connection connection, bool applyCredentials)
        {
            return connection.HostPassword;
        }

        public static string ExtractDomain(Connection connection, bool applyCredentials)
        {
            return connection.HostDomain;
        }

        public static CredentialInfo ExtractCredentials(Connection connection, bool resolve)
        {
            return new CredentialInfo { UserName = connection.HostUserName, Password = connection.HostPassword, Domain = connection.HostDomain };
        }

        public static DataConnectionString ExtractDataConnectionString(Connection connection, bool applyCredentials)
        {
            return new DataConnectionString();
        }

        public static DataPrivateKey ExtractDataPrivateKey(Connection connection, bool applyCredentials)
        {
            return new DataPrivateKey();
        }

        private sealed class EnumTypeDescriptor : ConnectionTypeDescriptor
        {
            private readonly ConnectionType connectionType;

            public EnumTypeDescriptor(ConnectionType connectionType)
            {
                this.connectionType = connectionType;
            }

            public override ConnectionType ConnectionType => connectionType;

            public override string Name => connectionType.ToString();
        }
    }
}
