using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The local copy of a data source kept for offline use: its cache id and version.
    /// </summary>
    public abstract class BaseOfflineEngine
    {
        public BaseConnectionDataSource DataSource { get; set; }

        public Guid CacheID { get; set; }

        public byte[] Version { get; set; }

        public bool IsExpired { get; set; }
    }
}
