/*
 * Gives access to the most-recently-used connections kept by MRUConnectionManager. MRU reads the
 * manager's array on each get, AddMRU passes a connection ID on, and Clear calls the manager's
 * Clear.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class MRUService : IMRUService
    {
        public MRUService()
        {
        }

        public MRUConnectionDetail[] MRU { get { return MRUConnectionManager.MRU; } }

        public string ServiceName { get { return TR.MRUService; } }

        public void AddMRU(Guid connectionID)
        {
            MRUConnectionManager.AddMRU(connectionID);
        }

        public void Clear()
        {
            MRUConnectionManager.Clear();
        }
    }
}
