using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of the add-on registry (C_/Managers/AddOnManager.cs) that the entry manager and the entry-type catalogue call: Load registers the add-ons built into the application.
    /// </summary>
    public static class AddOnManager
    {
        public static void VerifyMissingAddons(IEnumerable<Connection> connectionList, bool forceShow = false)
        {
        }

        public static void Load()
        {
            RegisterIntegrated(new global::RemoteDesktopManager.AddOn.AzureStorageExplorerAddOn.AzureStorageExplorerAddOn());
            RegisterIntegrated(new global::RemoteDesktopManager.AddOn.AmmyyAdminAddOn.AmmyyAdminAddOn());
        }

        public static void RegisterIntegrated(global::RemoteDesktopManager.AddOn.ISessionAddOn sessionAddOn)
        {
            ConnectionTypeManager.RegisterConnectionType(sessionAddOn, false);
        }

        public static ConnectionLogCloseMode GetAddOnCloseProcessMode(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.GetModeSendCloseActionLogAudit(connectionType, connectionSubType);
        }

        public static ConnectionLogCloseMode GetAddOnCustomLogProcessMode(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeManager.GetModeSendCloseActionLogAudit(connectionType, connectionSubType);
        }

        public static bool IsAzureExplorerSession(Connection connection)
        {
            var theType = global::RemoteDesktopManager.SupportHelper.GetAddOnConnectionType(connection);

            if (theType != null)
            {
                return theType == AddonConnectionType.AzureStorageExplorerAddOn;
            }

            return false;
        }
    }
}
