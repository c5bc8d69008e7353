using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of the offline store (Generated/OfflineManager.cs) that the entry manager calls. No offline copy is kept here, so the application is always online.
    /// </summary>
    public static partial class OfflineManager
    {
        public delegate void OfflineSaveEventHandler(BaseConnectionDataSource dataSource);

        public static event OfflineSaveEventHandler Saving;

        public static bool IsOnlineOrWritableOffline => !IsOffline || AllowOffline(OfflineMode.AllowAll);

        public static string PrivateConnectionCacheID => null;

        public static string PrivateConnections => null;

        public static bool CompareCacheID(string originalId, string currentId)
        {
            return String.Equals(originalId, currentId, StringComparison.OrdinalIgnoreCase);
        }

        public static void SetPrivateConnections(string content, string cacheId)
        {
        }

        public static bool IsOffline => false;

        public static bool AllowOfflineEdit => false;

        public static bool HasOfflineChanges => false;

        public static bool IsSyncingChanges { get; private set; }

        public static OfflineMode OfflineMode => OfflineMode.None;

        public static bool AllowOffline(OfflineMode mode = OfflineMode.ReadOnly)
        {
            return false;
        }

        public static bool OfflineModeAvailable(BaseConnectionDataSource dataSource)
        {
            return false;
        }

        public static void GoOffline(BaseConnectionDataSource dataSource, bool refresh = true)
        {
        }

        public static void AddOrUpdate(Connection connection, BaseConnectionDataSource dataSource)
        {
        }

        public static void Merge(Connection connection, BaseConnectionDataSource dataSource = null)
        {
        }

        public static void Clear(BaseConnectionDataSource dataSource = null, bool clearDataSourceCache = true)
        {
        }

        public static void Reset(BaseConnectionDataSource dataSource)
        {
        }

        public static void Save(BaseConnectionDataSource dataSource)
        {
        }

        public static void ProcessOfflineData()
        {
        }

        public static DataSourceSettings GetDataSourceSettings(BaseConnectionDataSource dataSource)
        {
            return dataSource?.GetDataSourceSettings();
        }

        public static Connection[] GetSecureConnectionGroups()
        {
            return new Connection[0];
        }

        public static IEnumerable<Connection> PreloadConnections(BaseConnectionDataSource dataSource)
        {
            return dataSource.GetConnections();
        }

        public static void GoOnline()
        {
            var ds = ConnectionManager.DataSource;
            if (ds != null)
            {
                ds.IsOffline = false;
            }
        }

        public static long OfflineFileSize(BaseConnectionDataSource dataSource)
        {
            return 0;
        }

        public static bool SupportOfflineMode(BaseConnectionDataSource dataSource, OfflineMode mode)
        {
            return false;
        }

        /// <summary>
        /// Going off line after a failed call: the off-line engine is not in the build, so the data source stays on line.
        /// </summary>
        public static bool GoOfflineFromException()
        {
            return IsOffline;
        }

        public static bool IsOfflineModeAllowed(BaseConnectionDataSource dataSource, OfflineMode mode)
        {
            return dataSource != null && AllowOffline(mode);
        }

        public static void RemoveConnection(BaseConnectionDataSource dataSource, Connection connection)
        {
        }

        public static void SetUserOverrides(string content)
        {
        }
    }
}
