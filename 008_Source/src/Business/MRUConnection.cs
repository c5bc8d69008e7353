using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One entry of a most-recently-used list and when it was used.
    /// </summary>
    public class MRUConnection
    {
        public Guid ID { get; set; }

        public DateTime Date { get; set; }
    }
}
