using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Connections;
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
        private HandbookSubDataSource handbook;
        private InformationSubDataSource information;
        private TodoSubDataSource todo;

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
        public AttachmentSubDataSource Attachment => attachment ?? (attachment = WithParent(CreateAttachmentSubDataSource()));

        [XmlIgnore]
        public LogSubDataSource Log => log ?? (log = WithParent(CreateLogSubDataSource()));

        [XmlIgnore]
        public SecuritySubDataSource Security => security ?? (security = WithParent(CreateSecuritySubDataSource()));

        [XmlIgnore]
        public StateSubDataSource State => state ?? (state = WithParent(CreateStateSubDataSource()));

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

        public virtual void SaveDataSourceSettings(DataSourceSettings settings)
        {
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

        [XmlIgnore]
        public HandbookSubDataSource Handbook => handbook ?? (handbook = WithParent(CreateHandbookSubDataSource()));

        [XmlIgnore]
        public InformationSubDataSource Information => information ?? (information = WithParent(CreateInformationSubDataSource()));

        [XmlIgnore]
        public TodoSubDataSource Todo => todo ?? (todo = WithParent(CreateTodoSubDataSource()));

        protected virtual HandbookSubDataSource CreateHandbookSubDataSource()
        {
            return new HandbookSubDataSource(this);
        }

        protected virtual InformationSubDataSource CreateInformationSubDataSource()
        {
            return new InformationSubDataSource(this);
        }

        protected virtual TodoSubDataSource CreateTodoSubDataSource()
        {
            return new TodoSubDataSource(this);
        }

        private T WithParent<T>(T subDataSource) where T : SubDataSource
        {
            if (subDataSource != null && subDataSource.Parent == null)
            {
                subDataSource.Parent = this;
            }

            return subDataSource;
        }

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

        [XmlIgnore]
        public virtual bool UserCancelled { get; set; }

        public bool AutoGoOffline { get; set; }

        public bool PromptForOfflineMode { get; set; }

        [XmlIgnore]
        public bool HasVerifiedPromptForOfflineMode { get; set; }

        [XmlIgnore]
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
        /// Whether a load error is handled by the application's error service (true) or goes to the caller.
        /// </summary>
        public virtual bool HandleLoadError(Exception exception)
        {
            return ServiceContainer.Resolve<Services.IErrorService>().HandleError(exception);
        }

        [XmlIgnore]
        public bool IsOfflineCacheDirty { get; set; }

        public virtual void OfflineCacheDirty(BaseConnectionDataSource original)
        {
            IsOfflineCacheDirty = false;
        }

        public virtual byte[][] GetServerVersions()
        {
            return new byte[0][];
        }

        public virtual string GetUserRoamingSettings(Entities.UserRoamingSettingType settingType, string cacheId)
        {
            return null;
        }

        public virtual void SaveUserRoamingSettings(Entities.UserRoamingSettingType settingType, string cacheId, string data)
        {
        }

        public virtual void SaveConnectionOverrides(string content)
        {
        }

        public virtual bool SaveConnections(Connection[] connections)
        {
            var result = true;
            foreach (var connection in connections)
            {
                result &= SaveConnection(connection) == true;
            }

            return result;
        }

        [XmlIgnore]
        public virtual int DatabaseVersion { get; set; }

        public virtual bool ShouldSerializeTwoFactorInfo()
        {
            return false;
        }

        [XmlIgnore]
        public Managers.BaseOfflineEngine OfflineEngine => Managers.OfflineManager.GetOfflineEngine(this);

        public static byte[] MaxVersion => BitConverter.GetBytes(long.MaxValue);

        /// <summary>
        /// True when the two values differ.
        /// </summary>
        public static bool OriginalCompare(string original, string current)
        {
            return !string.Equals(original ?? string.Empty, current ?? string.Empty, StringComparison.Ordinal);
        }

        public static byte[] ConvertVersionToBytes(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return MinVersion;
            }

            return value as byte[] ?? BitConverter.GetBytes(Convert.ToInt64(value));
        }

        public static object ConvertVersionFromBytes(byte[] version)
        {
            if (version == null || version.Length == 0)
            {
                return 0L;
            }

            return version.Length == 8 ? BitConverter.ToInt64(version, 0) : (object)version;
        }

        /// <summary>
        /// What tells apart data sources of one type (an add-on's id).
        /// </summary>
        public virtual string SubTypeValue => string.Empty;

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

        public virtual DataSourceSettingHistoryEntity[] GetDataSourceSettingHistories()
        {
            return default(DataSourceSettingHistoryEntity[]);
        }

        public virtual string GetDataSourceSettingHistoryData(int historyID)
        {
            return default(string);
        }

        public virtual bool DeleteDataSourceSettingHistory(int historyId)
        {
            return default(bool);
        }

        public virtual string GetErrorMessageInformation()
        {
            return default(string);
        }

        public virtual bool CanMigrateDataSource()
        {
            return default(bool);
        }

        public virtual void ClearCredentials()
        {
        }

        public virtual void Dispose()
        {
        }

        public virtual void ExecuteBatchRemoteCommands(RemoteCommandBatchContext batch)
        {
        }

        public virtual T ExecuteRemoteCommand<T, U>(string commandName, ConnectionContext context, U parameter)
        {
            return default(T);
        }

        public virtual void Lock()
        {
        }

        public virtual void ResetCredentialCache()
        {
        }

        public virtual bool Unlock()
        {
            return default(bool);
        }

        public virtual bool IsServerBackupSupported => false;

        public virtual bool SupportTimeBasedAccess => false;

        public virtual bool SupportRoamingSettings => false;

        public virtual bool SupportDataSourceInfoHtml => false;

        public virtual bool SupportDynamicRootCreation => false;

        public virtual bool SupportLogOff => false;

        public virtual bool SupportRemoteCommandsThroughDataSource => false;

        public virtual bool SupportServerCacheReset => false;

        public virtual bool SupportVirtualFolders => false;

        public virtual bool UnlockTwoFactor()
        {
            return default(bool);
        }

        public virtual bool AllowDataSourceSettingsHistory => false;

        public virtual DataSourceCategory DataSourceCategory => default(DataSourceCategory);

        public virtual DataSourceCategoryDetail DataSourceCategoryDetail => default(DataSourceCategoryDetail);

        public virtual bool SupportPackDataSource => false;

        public virtual bool SupportDatabaseDiagnostic => false;

        public virtual bool ReSaveConnections(Connection[] connections, DataSourceSettings dataSourceSettings)
        {
            return default(bool);
        }

        public virtual bool IsIndexRebuildSupported => false;

        public virtual string[] PrepareIndexRebuild()
        {
            return new string[0];
        }

        public virtual bool IndexRebuild(int index)
        {
            return default(bool);
        }

        public virtual System.Data.DataTable GetDiagnosticDataRAW()
        {
            return null;
        }

        public virtual string GetConnectionErrorMessage(Exception exception, bool includeGenericMessage = true)
        {
            return exception?.Message;
        }

        public virtual DateTime CurrentUtcTime => DateTime.UtcNow;

        public virtual bool Authenticate()
        {
            return true;
        }

        public virtual Connection[] BeforeImportFromFile(Connection[] connections)
        {
            return connections;
        }

        public virtual List<string> GetOfflineValues()
        {
            return new List<string>();
        }

        public virtual void SetOfflineValues(List<string> values)
        {
        }

        public virtual bool IsCustomOfflineModeAvailable => false;

        protected virtual void OfflineChanged()
        {
        }

        public PingOnlineMethod PingOnlineMethod { get; set; }

        public static bool OriginalCompare(System.Security.SecureString original, System.Security.SecureString current)
        {
            return OriginalCompare(Daldevel.Utils.StringUtils.FromSecureString(original), Daldevel.Utils.StringUtils.FromSecureString(current));
        }

        private bool isOffline;

        [XmlIgnore]
        public bool IsOffline
        {
            get => isOffline;
            set
            {
                if (isOffline != value)
                {
                    isOffline = value;
                    OfflineChanged();
                }
            }
        }

        public void DoAdd(List<Connection> list, Connection connection)
        {
            if (connection != null)
            {
                list.Add(connection);
            }
        }

        [XmlIgnore]
        public TwoFactorInfo TwoFactorInfo { get; set; }

        [XmlIgnore]
        public bool IsTwoFactorChecked { get; set; }

        /// <summary>
        /// True while this data source is the one in use.
        /// </summary>
        [XmlIgnore]
        public bool IsLive => ReferenceEquals(Managers.ConnectionManager.DataSource, this);

        public virtual bool AlwaysAskForPassword { get; set; }

        [XmlIgnore]
        public bool IsOfflineInitialized { get; set; }

        /// <summary>
        /// The data-model version of the offline file, kept with the data source (-1: unknown, read from the file).
        /// </summary>
        public int OfflineVersion { get; set; } = -1;

        public virtual bool IsSecuritySupported => Security.IsUserSupported;

        private System.Security.SecureString offlinePassword;

        [XmlIgnore]
        public System.Security.SecureString OfflinePassword => offlinePassword ?? (offlinePassword = Managers.OfflineManager.Password);

        public void ResetOfflinePassword()
        {
            offlinePassword = null;
        }

        public bool AllowOffline(OfflineMode mode)
        {
            return (OfflineMode & (SupportOfflineMode ? OfflineMode.AllowAll : OfflineMode.None) & mode) == mode;
        }
    }
}
