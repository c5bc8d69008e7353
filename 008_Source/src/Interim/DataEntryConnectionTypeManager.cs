using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The registry of DataEntryConnectionType entry types.
    /// </summary>
    public static class DataEntryConnectionTypeManager
    {
        public static DataEntryConnectionTypeDescriptor[] Descriptors => new DataEntryConnectionTypeDescriptor[0];

        public static void TouchCredentialUsed(Connection credential, Connection connection, CredentialRepositoryDestination destination)
        {
            if (connection == null || credential.ID == connection.ID)
            {
                return;
            }

            LogManager.LogConnectionInformation(credential, string.Format(Properties.BusinessResources.LogMessage_UsedByConnectionXDestinationY, connection.Name, destination), true);
        }

        public static DataEntryConnectionTypeDescriptor Find(DataEntryConnectionType connectionType, string connectionSubType)
        {
            return Descriptors.FirstOrDefault(d => d.ConnectionType == connectionType && string.Equals(d.SubType ?? string.Empty, connectionSubType ?? string.Empty, StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsSupported(DataEntryConnection connection)
        {
            return connection.ConnectionTypes.All(t => Find(t.DataEntryConnectionType, t.SubConnectionType) is DataEntryConnectionTypeDescriptor x && Services.SupportManager.IsSupported(x));
        }

        public static string GetHost(Connection connection)
        {
            return ConnectionBusinessHelper.GetDataEntryHost(connection);
        }

        public static string GetHostUserName(Connection connection)
        {
            return ConnectionBusinessHelper.GetDataEntryHostUserName(connection);
        }

        public static string GetHostDomain(Connection connection)
        {
            return ConnectionBusinessHelper.GetDataEntryHostDomain(connection);
        }

        public static string GetHostPassword(Connection connection)
        {
            return ConnectionBusinessHelper.GetDataEntryHostPassword(connection);
        }

        public static int GetHostPort(Connection connection)
        {
            return 0;
        }

        public static string GetHostWithPort(Connection connection)
        {
            return GetHost(connection);
        }
    }
}
