using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The most recently used entries of one data source, the latest first.
    /// </summary>
    public class MRUItem
    {
        public Guid SourceID { get; set; }

        public List<MRUConnection> MRUConnections { get; set; } = new List<MRUConnection>();

        public void Add(Guid connectionID)
        {
            MRUConnections.Insert(0, new MRUConnection { ID = connectionID, Date = DateTime.Now });
        }

        public void Remove(Guid connectionID)
        {
            MRUConnections.RemoveAll(c => c.ID == connectionID);
        }

        public void Clear()
        {
            MRUConnections.Clear();
        }
    }
}
