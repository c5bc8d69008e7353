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
    }
}
