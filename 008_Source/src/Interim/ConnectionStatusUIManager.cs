using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of the entry status checks (RemoteDesktopManager/Managers/StatusManager/ConnectionStatusUIManager.cs) that the entry manager calls.
    /// </summary>
    public static class ConnectionStatusUIManager
    {
        public static bool ProcessStatus(Connection connection, bool requiresCheckOut = true)
        {
            return ConnectionStatusManager.IsDefault(connection) && !connection.MetaInformation.IsExpired;
        }
    }
}
