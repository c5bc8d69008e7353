using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The local copy of a data source's entries, kept while the data source can't be reached: its cache id, version and expiry.
    /// </summary>
    public abstract class BaseOfflineEngine
    {
        protected BaseOfflineEngine(BaseConnectionDataSource dataSource)
        {
            DataSource = dataSource;
        }

        public BaseConnectionDataSource DataSource { get; set; }

        public Guid CacheID { get; set; }

        public byte[] Version { get; set; }

        public virtual bool IsExpired => false;
    }
}
