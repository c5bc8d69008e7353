using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A most recently used entry, found in the data source, and when it was used.
    /// </summary>
    public class MRUConnectionDetail
    {
        public Connection Connection { get; set; }

        public DateTime Date { get; set; }
    }
}
