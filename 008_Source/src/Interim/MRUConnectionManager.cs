using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of the most recently used entries (Managers/MRUConnectionManager.cs) that the entry manager calls.
    /// </summary>
    public static class MRUConnectionManager
    {
        public static readonly List<Guid> MRU = new List<Guid>();

        public static void AddMRU(Guid connectionID)
        {
            MRU.Remove(connectionID);
            MRU.Insert(0, connectionID);
        }
    }
}
