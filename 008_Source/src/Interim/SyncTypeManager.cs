using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of the synchronizers that the entry manager calls.
    /// </summary>
    public static class SyncTypeManager
    {
        public static List<Connection> SyncConnections { get; private set; } = new List<Connection>();
    }
}
