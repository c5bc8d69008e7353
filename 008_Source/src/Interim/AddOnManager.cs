using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of the add-on registry (C_/Managers/AddOnManager.cs) that the entry manager calls.
    /// </summary>
    public static class AddOnManager
    {
        public static void VerifyMissingAddons(IEnumerable<Connection> connectionList, bool forceShow = false)
        {
        }
    }
}
