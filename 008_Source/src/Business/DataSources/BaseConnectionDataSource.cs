using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A store of entries: the base of every data source kind (file, database, server, cloud).
    /// </summary>
    [Serializable]
    public abstract class BaseConnectionDataSource : IConnectionDataSource
    {
        private int batchLevel;
        private AttachmentSubDataSource attachment;
        private LogSubDataSource log;
        private SecuritySubDataSource security;
        private StateSubDataSource state;

        protected BaseConnectionDataSource()
        {
            ID = Guid.NewGuid();
        }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public virtual string Description { get; set; }

        public string RepositoryID { get; set; } = string.Empty;

        public abstract string TypeName { get; }

        public virtual DataSourceType DataSourceType => DataSourceType.Xml;

        public virtual DataSourceUsage DataSourceUsage => DataSourceUsage.Database;

        [XmlIgnore]
        public virtual IImage ImageLarge => null;

        [XmlIgnore]
        public virtual IImage ImageSmall => null;

        [XmlIgnore]
        public virtual IImage DashboardImageLarge => null;

        public virtual bool AllowCustomImageDefaultValue => true;

        public virtual bool AllowLock => false;

        [XmlIgnore]
        public virtual bool DefaultSettingsRequired => false;

        public virtual bool IsUpgradeRequired => false;

        public virtual bool IsAdvancedDataSource => false;

        public virtual bool IsEnterpriseDataSource => false;

        [XmlIgnore]
        public virtual bool IsExpired => false;

        [XmlIgnore]
        public virtual bool IsLogged { get; set; } = true;

        [XmlIgnore]
        public virtual bool IsReadOnly { get; set; }

        [XmlIgnore]
        public bool IsLocked { get; set; }

        public bool DisableLock { get; set; }

        public virtual bool IsCustomOffline => false;

        public virtual OfflineMode OfflineMode { get; set; }

        public virtual SessionCachingType SessionCachingType { get; set; }

        public virtual bool SupportOfflineMode => false;

        public virtual bool SupportBackup => false;

        public virtual bool SupportMasterKey => false;

        public virtual bool IsDataSourceSettingsSupported => false;

        [XmlIgnore]
        public virtual bool IsAutoRefreshSupported => false;

        public int AutoRefreshInterval { get; set; }

        [XmlIgnore]
        public string ConnectionCacheID { get; set; }

        [XmlIgnore]
        public byte[] ConnectionCacheVersion { get; set; }

        [XmlIgnore]
        public bool IsInBatch => batchLevel > 0;

        [XmlIgnore]
        public bool Loaded { get; set; }

        public string LastSystemMessage { get; set; }

        public bool IsDefault { get; set; }

        [XmlIgnore]
        public AttachmentSubDataSource Attachment => attachment ?? (attachment = CreateAttachmentSubDataSource());

        [XmlIgnore]
        public LogSubDataSource Log => log ?? (log = CreateLogSubDataSource());

        [XmlIgnore]
        public SecuritySubDataSource Security => security ?? (security = CreateSecuritySubDataSource());

        [XmlIgnore]
        public StateSubDataSource State => state ?? (state = CreateStateSubDataSource());

        public abstract Connection[] GetConnections();

        public abstract bool? SaveConnection(Connection connection);

        public abstract bool DeleteConnection(Connection connection);

        public virtual bool? RestoreConnections(Connection[] connections)
        {
            var result = true;
            BeginBatch();
            try
            {
                foreach (var connection in connections)
                {
                    result &= SaveConnection(connection) != null;
                }
            }
            finally
            {
                EndBatch();
            }

            return result;
        }

        public virtual void Assign(BaseConnectionDataSource dataSource)
        {
            dataSource.ID = ID;
            dataSource.Name = Name;
            dataSource.Description = Description;
            dataSource.RepositoryID = RepositoryID;
            dataSource.DisableLock = DisableLock;
            dataSource.AutoRefreshInterval = AutoRefreshInterval;
        }

        public virtual void BeginBatch()
        {
            batchLevel++;
        }

        public virtual void EndBatch()
        {
            if (batchLevel > 0)
            {
                batchLevel--;
            }
        }

        public virtual bool Initialize()
        {
            return true;
        }

        public virtual void Login()
        {
            IsLogged = true;
        }

        public virtual void Logoff(bool clear = true)
        {
        }

        public virtual void SetDefaultSettings()
        {
        }

        public virtual void Migrate()
        {
        }

        public virtual bool MigrateStandardEdition()
        {
            return false;
        }

        public virtual bool HasSessionChanged()
        {
            return true;
        }

        public virtual bool HasSecurityChanged()
        {
            return false;
        }

        public virtual string GetDataSourceFileName()
        {
            return null;
        }

        public virtual DataSourceSettings GetDataSourceSettings()
        {
            return new DataSourceSettings();
        }

        public virtual bool SaveDataSourceSettings(DataSourceSettings settings)
        {
            return false;
        }

        public virtual EditionMigrationFileInformation GetMigrationInformation()
        {
            return null;
        }

        public virtual IEnumerable<Connection> LoadConnectionsFromCustomOfflineFile()
        {
            return Enumerable.Empty<Connection>();
        }

        public virtual bool? SaveConnectionCustomOffline(Connection connection)
        {
            return null;
        }

        public virtual void ResetConnectionCache()
        {
            ConnectionCacheID = null;
            ConnectionCacheVersion = null;
        }

        public virtual void BeforeUnselect()
        {
        }

        public virtual void Tick()
        {
        }

        public bool VersionEqual(byte[] version)
        {
            if (version == null || ConnectionCacheVersion == null)
            {
                return version == ConnectionCacheVersion;
            }

            return version.SequenceEqual(ConnectionCacheVersion);
        }

        public bool DoRemove(List<Connection> list, Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            return list.RemoveAll(c => c != null && c.ID == connection.ID) > 0;
        }

        protected bool CanMigrateStandardFile(string oldFilePath, string newFilePath)
        {
            return !string.IsNullOrEmpty(oldFilePath) && System.IO.File.Exists(oldFilePath) && !System.IO.File.Exists(newFilePath);
        }

        protected virtual AttachmentSubDataSource CreateAttachmentSubDataSource()
        {
            return new AttachmentSubDataSource(this);
        }

        protected virtual LogSubDataSource CreateLogSubDataSource()
        {
            return new LogSubDataSource(this);
        }

        protected virtual SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new SecuritySubDataSource(this);
        }

        protected virtual StateSubDataSource CreateStateSubDataSource()
        {
            return new StateSubDataSource(this);
        }

        public virtual string DBID { get; set; }

        public DataSourceUserSettings UserSettings { get; set; } = new DataSourceUserSettings();

        public BackupConnectionType BackupConnectionType { get; set; }

        public string OnlineBackupDataSourceName { get; set; }

        public virtual bool SupportPingOnline => false;

        public virtual bool PingOnline()
        {
            return true;
        }

        public virtual bool Upgrade(bool silent = false, Managers.LogManager.LogMessageDelegate logMessage = null)
        {
            return true;
        }

        public bool HasTwoFactorConfigured { get; set; }

        public virtual void DisableDataSourcePassword()
        {
        }

        public Guid PersonalDataSourceID { get; set; } = Guid.NewGuid();

        public PrivateVaultConnectionType PrivateVaultConnectionType { get; set; }

        public string PrivateVaultFileName { get; set; }

        public string PrivateVaultMasterKeyPassword { get; set; }

        public bool PrivateVaultPromptForMasterKeyPassword { get; set; }

        public override string ToString()
        {
            return Name;
        }

        public string VersionStamp { get; set; }

        public bool Yubikey { get; set; }

        public bool GoogleAuthenticator { get; set; }

        public bool Duo { get; set; }

        public static byte[] MinVersion => new byte[0];

        public virtual bool CachingEnabled => false;

        public virtual bool SupportIntelligentCaching => false;

        public virtual bool NeedsAutoRefresh => false;

        public virtual bool UserCancelled { get; set; }

        public bool AutoGoOffline { get; set; }

        public bool PromptForOfflineMode { get; set; }

        public bool HasVerifiedPromptForOfflineMode { get; set; }

        public bool IsGoingOnline { get; set; }

        public virtual bool IsTwoFactorLocked => false;

        public ClearTextPasswordMode ClearTextPasswordMode { get; set; }

        public ConnectionFilters Filters { get; } = new ConnectionFilters();

        public virtual void RestUserCache()
        {
        }

        public virtual void ClearSecurityProvider()
        {
        }

        public virtual Connection[] GetSecureConnectionGroups()
        {
            return GetConnections().Where(c => c.ConnectionType == ConnectionType.Group && !string.IsNullOrEmpty(c.SecurityGroup)).ToArray();
        }

        public virtual bool HasConnectionOverridesChanged()
        {
            return false;
        }

        public virtual string GetClearTextPassword(Connection connection)
        {
            return connection.ClearTextPassword;
        }

        /// <summary>
        /// True when nothing else holds the data source, so its entries can be loaded.
        /// </summary>
        public virtual bool OtherActivitiesPreventsLoading()
        {
            return !IsInBatch;
        }

        /// <summary>
        /// Whether a load error is handled here (true) or goes to the caller.
        /// </summary>
        public virtual bool HandleLoadError(Exception exception)
        {
            return false;
        }

        /// <summary>
        /// The schema version of a database data source; 0 where there is none.
        /// </summary>
        [XmlIgnore]
        public virtual int DatabaseVersion { get; set; }

        public virtual DataSourceCategory DataSourceCategory => DataSourceCategory.Default;

        public virtual DataSourceCategoryDetail DataSourceCategoryDetail => DataSourceCategoryDetail.None;

        /// <summary>
        /// What tells apart data sources of one type (an add-on's id).
        /// </summary>
        public virtual string SubTypeValue => string.Empty;

        /// <summary>
        /// Whether the app works offline now (from the offline copy of the data source).
        /// </summary>
        [XmlIgnore]
        public virtual bool IsOffline => Managers.OfflineManager.IsOffline;

        /// <summary>
        /// Where a data source's file goes when the edition changes, and the copy itself.
        /// </summary>
        public class EditionMigrationFileInformation
        {
            public EditionMigrationFileInformation(BaseConnectionDataSource dataSource)
            {
                Datasource = dataSource;
            }

            public BaseConnectionDataSource Datasource { get; }

            public string Source { get; set; }

            public string Destination { get; set; }

            public bool IsConflicted => !string.IsNullOrEmpty(Destination) && Source != Destination && System.IO.File.Exists(Destination);

            public virtual void Migrate()
            {
            }
        }
    }
}
