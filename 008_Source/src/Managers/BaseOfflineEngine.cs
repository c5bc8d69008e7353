using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The local copy of a data source's entries, kept while the data source can't be reached: the entries, the changes
    /// made offline with the data they were made from, named properties (settings, private vault, security, user
    /// overrides), the cache id, version and expiry. The engines keep it in a file each in their own way.
    /// </summary>
    public abstract class BaseOfflineEngine
    {
        public const string DATASOURCE_SETTINGS = "DataSourceSettings";
        public const string PRIVATE_VAULT = "PrivateVault";
        public const string PRIVATE_VAULT_PATH = "PrivateVaultCacheID";
        public const string PRIVATE_VAULT_ID = "PrivateVaultCacheIDOriginal";
        public const string SECURITY_INFO = "SecurityInfo";
        public const string USER_OVERRIDES = "UserOverrides";
        public const string USER_OVERRIDES_HASH = "UserOverridesHash";
        public const string USER_OVERRIDES_HASH_ORIGINAL = "UserOverridesHashOriginal";

        protected BaseOfflineEngine(BaseConnectionDataSource dataSource)
        {
            DataSource = dataSource;
        }

        public BaseConnectionDataSource DataSource { get; set; }

        public Guid CacheID { get; set; }

        public byte[] Version { get; set; }

        public bool IsBatchMode { get; private set; }

        public virtual bool IsExpired
        {
            get
            {
                var expiration = DoGetExpiration();
                return expiration != null && expiration.Value < DateTime.Now;
            }
        }

        public abstract string ConnectionString { get; }

        public virtual string OfflineFileName => FileManager.GetOfflineFileName(DataSource);

        public abstract bool HasOfflineSessionChanges { get; }

        public bool HasOfflineChanges => HasOfflineSessionChanges || HasOfflineUserSpecificSettingsChanges;

        public bool HasOfflineUserSpecificSettingsChanges =>
            !string.Equals(UserOverridesHash ?? string.Empty, UserOverridesHashOriginal ?? string.Empty)
            || !string.Equals(PrivateConnectionCacheID ?? string.Empty, PrivateConnectionCacheIDOriginal ?? string.Empty);

        public string PrivateConnections
        {
            get => GetProperty(PRIVATE_VAULT);
            set => SetProperty(PRIVATE_VAULT, value);
        }

        public string PrivateConnectionCacheID
        {
            get => GetProperty(PRIVATE_VAULT_PATH);
            set => SetProperty(PRIVATE_VAULT_PATH, value);
        }

        public string PrivateConnectionCacheIDOriginal
        {
            get => GetProperty(PRIVATE_VAULT_ID);
            set => SetProperty(PRIVATE_VAULT_ID, value);
        }

        public string SecurityInfo
        {
            get => GetProperty(SECURITY_INFO);
            set => SetProperty(SECURITY_INFO, value);
        }

        public string UserOverrides
        {
            get => GetProperty(USER_OVERRIDES);
            set => SetProperty(USER_OVERRIDES, value);
        }

        public string UserOverridesHash
        {
            get => GetProperty(USER_OVERRIDES_HASH);
            set => SetProperty(USER_OVERRIDES_HASH, value);
        }

        public string UserOverridesHashOriginal
        {
            get => GetProperty(USER_OVERRIDES_HASH_ORIGINAL);
            set => SetProperty(USER_OVERRIDES_HASH_ORIGINAL, value);
        }

        public abstract void AddOrUpdate(Connection connection, OfflineAction? offlineAction, string originalData);

        public abstract void ClearOfflineFile(bool saveChanges = true);

        public abstract void DoAdd(List<Connection> connections);

        public abstract DateTime? DoGetExpiration();

        public abstract string DoGetOriginalData(Connection connection);

        public abstract string DoGetProperty(string propertyName);

        public abstract void DoInitialize(bool force = false);

        public abstract IEnumerable<Connection> DoLoadConnectionsFromOfflineFile(DebugStopwatch readFromOffline);

        public abstract void DoRemove(Connection connection);

        public abstract void DoSetProperty(string propertyName, string value);

        public abstract void DoSetVersion(byte[] rollbackVersion);

        public abstract string GetDataSourceSettings();

        public abstract List<OfflineChange> GetOfflineEdits();

        public abstract void SavePassword(string connectionString, SecureString password);

        public abstract void UpdateDataSourceSettings();

        public abstract void UpdateOffline(DateTime expiration);

        protected abstract void DoLoadCacheID();

        protected abstract void DoLoadVersion();

        public virtual void OfflineUnloaded()
        {
        }

        public virtual void InitializeDatabase()
        {
        }

        public virtual void ReleaseResources()
        {
        }

        public virtual void PerformCacheAnalysis(Action<string> report)
        {
        }

        public virtual void SaveConnections()
        {
        }

        public virtual void EnsureLoaded()
        {
        }

        protected virtual void DoSaveBatch()
        {
        }

        public void Initialize(bool force = false)
        {
            DoInitialize(force);
        }

        public void Add(List<Connection> connections)
        {
            DoAdd(connections);
        }

        public void Remove(Connection connection)
        {
            DoRemove(connection);
        }

        public void BeginBatch()
        {
            IsBatchMode = true;
        }

        public void EndBatch()
        {
            IsBatchMode = false;
            DoSaveBatch();
        }

        public void ClearEngine()
        {
            CacheID = Guid.Empty;
            Version = null;
            DataSource.IsOfflineInitialized = false;
        }

        public IEnumerable<Connection> LoadConnectionsFromOfflineFile()
        {
            using (var stopwatch = new DebugStopwatch("Read from offline", false))
            {
                var connections = DoLoadConnectionsFromOfflineFile(stopwatch).ToList();
                DoLoadCacheID();
                DoLoadVersion();
                return connections;
            }
        }

        public string GetOriginalData(Connection connection)
        {
            return DoGetOriginalData(connection);
        }

        public string GetProperty(string propertyName)
        {
            return DoGetProperty(propertyName);
        }

        public void SetProperty(string propertyName, string value)
        {
            DoSetProperty(propertyName, value);
        }

        public void SetVersion(byte[] version)
        {
            DoSetVersion(version);
        }

        public void SetPrivateVault(string privateConnections, string cacheId, string cacheIdOriginal)
        {
            PrivateConnections = privateConnections;
            PrivateConnectionCacheID = cacheId;
            PrivateConnectionCacheIDOriginal = cacheIdOriginal;
        }

        public void SetUserOverrides(string userOverrides, string hash, string hashOriginal)
        {
            UserOverrides = userOverrides;
            UserOverridesHash = hash;
            UserOverridesHashOriginal = hashOriginal;
        }

        /// <summary>
        /// Puts the changes back as offline changes, each with the data it was made from.
        /// </summary>
        public void RollbackChanges(List<OfflineChange> changes)
        {
            foreach (var change in changes)
            {
                AddOrUpdate(change.Offline, change.Offline.OfflineAction, change.OriginalXml);
            }
        }

        protected string SerializeConnection(Connection connection)
        {
            return SerializationManager.SaveObjectToString(connection);
        }

        protected string SerializeConnection(List<Connection> connections)
        {
            return SerializationManager.SaveObjectToString(connections);
        }

        protected static string GetRandomNonSyncName(string fileName)
        {
            return Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "_" + Guid.NewGuid().ToString("N") + Path.GetExtension(fileName));
        }

        protected static string GetAlternatePath(string fileName)
        {
            return GetRandomNonSyncName(fileName);
        }
    }
}
