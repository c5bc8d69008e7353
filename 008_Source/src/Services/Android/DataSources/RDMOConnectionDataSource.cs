/*
 * Logs in to a cloud vault service, loads its settings and connection entries, and turns the
 * encrypted server records into Connection objects. It also converts edits and settings back for
 * saving. Every server call goes through the web API client created in the constructor. Login has
 * to succeed first: it sets IsLogged, keeps the credentials as SecureString for later reuse, and
 * loads DataSourceInfo. GetDataSourceSettings may return connections along with the settings and
 * stash them, and the next GetConnections uses that stash once instead of calling the server.
 * ConnectionCacheID, ConnectionCacheVersion and lastCurrentMaxVersion are shared with
 * HasSecurityChanged and HasSessionChanged, which decide whether a reload is needed.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Instances are persisted by serialization, and members marked XmlIgnore are left out of the
    /// XML. For credentials this means only UserName and the encrypted SafePassword are written,
    /// never the plain Password.
    /// </summary>
    [Serializable]
    public class RDMOConnectionDataSource : BaseConnectionDataSource, ICloudDataSource
    {
        /// <summary>
        /// Read from the options on every access, so a changed option applies to the next load. It
        /// affects stopwatch names, debug logging, and whether DecryptConnection accepts a
        /// connection that the bulk decryption pass has already filled.
        /// </summary>
        private static bool RunMultiThreaded => !OptionManager.Options.DisableMultiThreadLoading;

        /// <summary>
        /// Carries one server record through decryption: ConnectionInfo is the raw record, and
        /// Connection is filled by the bulk pass or by DecryptConnection.
        /// </summary>
        private class CachedConnectionInfo
        {
            public Connection Connection { get; set; }
            public RDMOConnectionInfo ConnectionInfo { get; set; }

            /// <summary>
            /// The setter is private and in this class only Cleanup assigns it. The debug logging
            /// reads it to choose between the CACHED and ENCRYPTED labels, and falls back to
            /// ConnectionInfo.Data when it is empty.
            /// </summary>
            public string Data { get; private set; }

            /// <summary>
            /// Called on every entry at the end of GetConnections. The returned list keeps its own
            /// references to the Connection objects, so clearing them here does not remove anything
            /// from the result.
            /// </summary>
            public void Cleanup()
            {
                Data = string.Empty;
                ConnectionInfo = null;
                Connection = null;
            }
        }

        /// <summary>
        /// Used by the Server getter and by GetPortalUrl whenever no server has been set.
        /// </summary>
        public const string DefaultServer = "https://vault.example";
        public const string LegacyDefaultServer = "https://legacy-vault.example";

        /// <summary>
        /// Built with a back-reference to this data source and exposed through Client. Every server
        /// operation below goes through this one instance.
        /// </summary>
        private readonly RDMOWebApiClient clientWebApi;

        /// <summary>
        /// Holds connections delivered with the settings by GetDataSourceSettings. GetConnections
        /// reads it and sets it to null, so it serves at most one load. The next load then goes to
        /// the server with the cache version.
        /// </summary>
        private RDMOConnectionInfo[] dataSourceSettingsConnectionData;

        /// <summary>
        /// Set only after a successful Login. Login reuses it when it has to ask again, and
        /// ForEachDrive copies it to child drive sources. Logoff(true) clears it.
        /// </summary>
        private SecureString previousPassword;

        /// <summary>
        /// Stored together with previousPassword on login, but Logoff never clears it. An empty
        /// username can therefore still be filled from it after a logoff.
        /// </summary>
        private SecureString previousUserName;

        private string server;

        /// <summary>
        /// Starts as eight zero bytes, which GetMaxSessionVersion treats as not yet fetched.
        /// HasSecurityChanged overwrites it with the version the server reports.
        /// </summary>
        private byte[] lastCurrentMaxVersion = new byte[8];

        /// <summary>
        /// The client is created before anything else, because properties such as Client, and the
        /// whole login path, depend on it.
        /// </summary>
        public RDMOConnectionDataSource()
        {
            this.clientWebApi = new RDMOWebApiClient(this);

            this.SubscriptionType = RDMOSubscriptionType.None;
            this.IsLogged = false;
        }

        /// <summary>
        /// Locking is allowed unless DisableLock is set. Lock checks this before setting IsLocked.
        /// </summary>
        public override bool AllowLock => !this.DisableLock;

        public IRDMOClient Client => this.clientWebApi;

        public override IImage DashboardImageLarge => Image.ImageNamed(Properties.Resources.DashboardRDMOLarge);

        /// <summary>
        /// Always reports version 1 and ignores assignments. XmlIgnore keeps it out of persisted
        /// files, and Upgrade below always returns true.
        /// </summary>
        [XmlIgnore]
        public override int DatabaseVersion { get => 1; set { } }
        
        public override DataSourceCategory DataSourceCategory => DataSourceCategory.Team;

        public override DataSourceCategoryDetail DataSourceCategoryDetail => DataSourceCategoryDetail.Cloud;

        public string DataSourceID { get; set; }
        public RDMODataSourceInfo DataSourceInfo { get; set; }
        public string DataSourceName { get; set; }
        public override DataSourceType DataSourceType => DataSourceType.RDMOnline;
        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Both;

        /// <summary>
        /// Mirrors DataSourceID, and assignments are discarded, so DataSourceID is the only way to
        /// change it.
        /// </summary>
        public override string DBID { get => DataSourceID; set { } }

        /// <summary>
        /// Builds the description from the base text plus user and password parts, and never
        /// exposes the password itself. For example, with PromptForUserName false, UserName "ann"
        /// and a stored password, user becomes "ann" and password becomes the filled-in label.
        /// </summary>
        public override string Description
        {
            get
            {
                var user = string.Empty;
                // The prompt flag wins over a stored name, so a saved user name is hidden once
                // prompting is on.
                if (this.PromptForUserName)
                {
                    user = Properties.UIResources.lblPromptForUserName;
                }
                else if (!String.IsNullOrEmpty(this.UserName))
                {
                    user = this.UserName;
                }

                var password = string.Empty;
                if (this.PromptForPassword)
                {
                    password = Properties.UIResources.lblPromptForPassword;
                }
                else if (!String.IsNullOrEmpty(this.Password))
                {
                    password = Properties.MsgResources.PasswordFilledIn;
                }
                return string.Format(Properties.MsgResources.TeamConnectionDataSourceDescriptionFormat, base.Description, user, password);
            }
        }
        public string FileName { get; set; }
        public override IImage ImageLarge => Image.ImageNamed(Properties.Resources.DataSourceRDMOLarge);
        public override IImage ImageSmall => Image.ImageNamed(Properties.Resources.DataSourceRDMOSmall);
        public override bool IsAdvancedDataSource => true;

        /// <summary>
        /// Reports expired only when DataSourceInfo exists, has an expiration date earlier than
        /// now, and the subscription type is not 0. A missing info object or a missing date counts
        /// as not expired.
        /// </summary>
        public override bool IsExpired
        {
            get
            {
                if (this.DataSourceInfo == null)
                {
                    return false;
                }

                if (!this.DataSourceInfo.LicenseExpiration.HasValue)
                {
                    return false;
                }

                if (this.DataSourceInfo.LicenseExpiration.HasValue && this.DataSourceInfo.LicenseExpiration.Value < DateTime.Now)
                {
                    return this.DataSourceInfo.SubscriptionType != 0;
                }
                return false;
            }
        }

        [XmlIgnore]
        public override bool IsLogged
        {
            get { return base.IsLogged; }
            set { base.IsLogged = value; }
        }

        public override bool IsUpgradeRequired => false;

        [XmlIgnore]
        public RDMOLoginInfo LoginInfo { get; private set; }

        [XmlIgnore]
        public string Password
        {
            get
            {
                if (String.IsNullOrEmpty(this.SafePassword))
                {
                    return String.Empty;
                }
                return EncryptionService.DecryptBasic(this.SafePassword, GetCLHash());
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    this.SafePassword = String.Empty;
                    return;
                }
                this.SafePassword = EncryptionService.EncryptBasic(value, GetCLHash());
            }
        }

        /// <summary>
        /// Alias for the base AlwaysAskForPassword, so copying either one in Assign copies both.
        /// </summary>
        public bool PromptForPassword { get => base.AlwaysAskForPassword; set => base.AlwaysAskForPassword = value; }

        public bool PromptForUserName { get; set; }
        /// <summary>
        /// These casts rely on the Create*SubDataSource overrides below producing the matching
        /// subclasses.
        /// </summary>
        public RDMOAttachmentSubDataSource RDMOAttachment => (RDMOAttachmentSubDataSource)base.Attachment;
        public RDMOLogSubDataSource RDMOLog => (RDMOLogSubDataSource)base.Log;
        public RDMOSecuritySubDataSource RDMOSecurity => (RDMOSecuritySubDataSource)base.Security;
        public string SafePassword { get; set; }

        /// <summary>
        /// An empty or null backing value falls back to DefaultServer, so the getter never returns
        /// an empty string. Setting empty restores the default.
        /// </summary>
        public string Server { get => String.IsNullOrEmpty(this.server) ? DefaultServer : this.server; set => this.server = value; }
        public RDMOSubscriptionType SubscriptionType { get; set; }
        public override bool SupportDataSourceInfoHtml => true;
        public override bool SupportIntelligentCaching => true;
        public override bool SupportLogOff => true;
        public override bool SupportOfflineMode => true;
        public override bool SupportPingOnline => true;
        public override string TypeName => Properties.Resources.sql_type_RDMOnline;

        [System.ComponentModel.DefaultValue(false)]
        public bool UseDefaultDaldevelOnlineCredentials { get; set; }

        public string UserName { get; set; }

        public static string GetPortalUrl(string server, string pageName)
        {
            if (String.IsNullOrEmpty(server))
            {
                server = DefaultServer;
            }
            return server.EnsureTraillingString(StringUtils.SLASH) + pageName;
        }

        /// <summary>
        /// Returns null for a null connection. Otherwise the whole connection is encrypted into
        /// Data by the security provider, its metadata is kept unencrypted beside it, and the
        /// security group string is parsed into a Guid.
        /// </summary>
        public static RDMOConnectionInfo ToRDMOConnectionInfo(BaseConnectionDataSource dataSource, Connection connection, ISecurityProvider securityProvider)
        {
            if (connection == null)
            {
                return null;
            }

            var dsConnection = new RDMOConnectionInfo { ID = connection.ID };

            var strData = securityProvider.Encrypt(dataSource, connection);
            dsConnection.Data = strData;

            dsConnection.MetaData = connection.ToMetaData();

            // An empty group becomes null. A non-empty string that is not a valid GUID makes the
            // Guid constructor throw a FormatException.
            dsConnection.SecurityGroup = string.IsNullOrEmpty(connection.SecurityGroup) ? (Guid?)null : new Guid(connection.SecurityGroup);
            return dsConnection;
        }

        /// <summary>
        /// Converts each entry in order, so a null connection in the array gives a null element in
        /// the result.
        /// </summary>
        public static RDMOConnectionInfo[] ToRDMOConnectionInfos(BaseConnectionDataSource dataSource, Connection[] connections, ISecurityProvider securityProvider)
        {
            return connections.Select((c) => RDMOConnectionDataSource.ToRDMOConnectionInfo(dataSource, c, securityProvider)).ToArray();
        }

        /// <summary>
        /// A null input returns a default settings object rather than null. The fields are copied
        /// one by one, and a full serialized copy is also placed in Settings.
        /// </summary>
        public static RDMODataSourceSettings ToRDMODataSourceSettings(DataSourceSettings dataSourceSettings)
        {
            var settings = new RDMODataSourceSettings();
            if (dataSourceSettings == null)
            {
                return settings;
            }

            settings.AllowLogCommentsEditing = dataSourceSettings.AllowLogCommentsEditing;

            settings.AutoLockOnIdle = dataSourceSettings.AutoLockOnIdle;
            settings.AutoLockOnMinimize = dataSourceSettings.AutoLockOnMinimize;
            settings.AutoLockTimeOut = dataSourceSettings.AutoLockTimeOut;

            settings.ConnectionUnsafePassword = dataSourceSettings.ConnectionUnsafePassword;

            settings.DisablePrivateVault = dataSourceSettings.DisablePrivateVault;
            settings.DisableDataSourcePassword = dataSourceSettings.DisableDataSourcePassword;
            settings.DisableDragAndDrop = dataSourceSettings.DisableDragAndDrop;
            settings.DisableToolPassword = dataSourceSettings.DisableToolPassword;
            settings.DisableRdmAgentAndJump = dataSourceSettings.DisableRdmAgentAndJump;
            settings.DisableUserSpecificSettingsPassword = dataSourceSettings.DisableUserSpecificSettingsPassword;

            settings.ExcludedTypes = dataSourceSettings.ExcludedTypes;

            settings.HideRegistration = dataSourceSettings.HideRegistration;

            settings.EnableSynchronizationByNonAdministrators = dataSourceSettings.EnableSynchronizationByNonAdministrators;

            settings.EnableConnectionAfterExpiration = dataSourceSettings.EnableConnectionAfterExpiration;

            settings.CheckMinimalVersion = dataSourceSettings.CheckMinimalVersion;

            settings.Serial = dataSourceSettings.Serial;


            settings.JumpSerial = dataSourceSettings.JumpSerial;

            settings.SystemMessage = dataSourceSettings.SystemMessage;

            settings.RDMInstallerPath = dataSourceSettings.RDMInstallerPath;
            settings.RDMMinimalVersion = dataSourceSettings.RDMMinimalVersion;

            settings.PVMInstallerPath = dataSourceSettings.PVMInstallerPath;
            settings.PVMMinimalVersion = dataSourceSettings.PVMMinimalVersion;

            settings.AllowOfflineCaching = dataSourceSettings.AllowOfflineCaching;
            settings.AllowOfflineMode = dataSourceSettings.AllowOfflineMode;
            settings.AllowOfflineEdit = dataSourceSettings.AllowOfflineEdit;

            settings.SecurityProviderName = dataSourceSettings.SecurityProviderName;
            settings.SecurityProviderSettings = dataSourceSettings.SecurityProviderSettings;

            settings.AllowAttachments = dataSourceSettings.AllowAttachments;
            settings.AllowClipboardPassword = dataSourceSettings.AllowClipboardPassword;
            settings.AllowConnectionLogs = dataSourceSettings.AllowConnectionLogs;
            settings.AllowLocalSpecificSettings = dataSourceSettings.AllowLocalSpecificSettings;
            settings.AllowRevealPassword = dataSourceSettings.AllowRevealPassword;
            settings.AllowSendKeyPassword = dataSourceSettings.AllowSendKeyPassword;
            settings.AllowUserSpecificSettings = dataSourceSettings.AllowUserSpecificSettings;
            settings.ForceApplicationPasswordWindows = dataSourceSettings.ForceApplicationPasswordWindows;
            settings.DisableAutoUpdate = dataSourceSettings.DisableAutoUpdate;
            settings.DisableSharedFavorites = dataSourceSettings.DisableSharedFavorites;
            settings.DisableLocalPassword = dataSourceSettings.DisableLocalPassword;
            settings.DisablePasswordVariable = dataSourceSettings.DisablePasswordVariable;
            settings.DisableSharedPassword = dataSourceSettings.DisableSharedPassword;

            settings.OfflineModeExpiration = dataSourceSettings.OfflineModeExpiration;

            settings.PasswordClipboard = dataSourceSettings.PasswordClipboard;
            settings.PasswordHistory = dataSourceSettings.PasswordHistory;

            // The serialized snapshot lets ToDataSourceSettings rebuild every setting, including
            // those this method does not map field by field.
            settings.Settings = SerializationManager.SaveObjectToString(dataSourceSettings);

            return settings;
        }

        /// <summary>
        /// Prefers the serialized snapshot in Settings. It copies fields one by one only when that
        /// string is empty or deserialization returns null. A null input gives default settings.
        /// </summary>
        private static DataSourceSettings ToDataSourceSettings(RDMODataSourceSettings rdmoSettings)
        {
            if (rdmoSettings == null)
            {
                return new DataSourceSettings();
            }

            DataSourceSettings settings;
            if (!string.IsNullOrEmpty(rdmoSettings.Settings))
            {
                settings = SerializationManager.LoadObjectFromString<DataSourceSettings>(rdmoSettings.Settings, false);
                if (settings != null)
                {
                    return settings;
                }
            }

            settings = new DataSourceSettings();

            settings.AllowLogCommentsEditing = rdmoSettings.AllowLogCommentsEditing;

            settings.AutoLockOnIdle = rdmoSettings.AutoLockOnIdle;
            settings.AutoLockOnMinimize = rdmoSettings.AutoLockOnMinimize;
            settings.AutoLockTimeOut = rdmoSettings.AutoLockTimeOut;

            settings.ConnectionUnsafePassword = rdmoSettings.ConnectionUnsafePassword;

            settings.DisableDragAndDrop = rdmoSettings.DisableDragAndDrop;
            settings.DisableToolPassword = rdmoSettings.DisableToolPassword;
            settings.DisableUserSpecificSettingsPassword = rdmoSettings.DisableUserSpecificSettingsPassword;
            settings.DisablePrivateVault = rdmoSettings.DisablePrivateVault;
            settings.DisableRdmAgentAndJump = rdmoSettings.DisableRdmAgentAndJump;
            settings.DisableDataSourcePassword = rdmoSettings.DisableDataSourcePassword;

            settings.ExcludedTypes = rdmoSettings.ExcludedTypes;

            settings.HideRegistration = rdmoSettings.HideRegistration;

            settings.EnableSynchronizationByNonAdministrators = rdmoSettings.EnableSynchronizationByNonAdministrators;

            settings.EnableConnectionAfterExpiration = rdmoSettings.EnableConnectionAfterExpiration;

            settings.CheckMinimalVersion = rdmoSettings.CheckMinimalVersion;

            settings.Serial = rdmoSettings.Serial;
            settings.JumpSerial = rdmoSettings.JumpSerial;

            settings.SystemMessage = rdmoSettings.SystemMessage;

            settings.RDMInstallerPath = rdmoSettings.RDMInstallerPath;
            settings.RDMMinimalVersion = rdmoSettings.RDMMinimalVersion;

            settings.PVMInstallerPath = rdmoSettings.PVMInstallerPath;
            settings.PVMMinimalVersion = rdmoSettings.PVMMinimalVersion;

            settings.AllowOfflineCaching = rdmoSettings.AllowOfflineCaching;
            settings.AllowOfflineMode = rdmoSettings.AllowOfflineMode;
            settings.AllowOfflineEdit = rdmoSettings.AllowOfflineEdit;

            settings.SecurityProviderName = rdmoSettings.SecurityProviderName;
            settings.SecurityProviderSettings = rdmoSettings.SecurityProviderSettings;

            settings.AllowAttachments = rdmoSettings.AllowAttachments;
            settings.AllowClipboardPassword = rdmoSettings.AllowClipboardPassword;
            settings.AllowConnectionLogs = rdmoSettings.AllowConnectionLogs;
            settings.AllowLocalSpecificSettings = rdmoSettings.AllowLocalSpecificSettings;
            settings.AllowRevealPassword = rdmoSettings.AllowRevealPassword;
            settings.AllowSendKeyPassword = rdmoSettings.AllowSendKeyPassword;
            settings.AllowUserSpecificSettings = rdmoSettings.AllowUserSpecificSettings;
            settings.ForceApplicationPasswordWindows = rdmoSettings.ForceApplicationPasswordWindows;
            settings.DisableAutoUpdate = rdmoSettings.DisableAutoUpdate;
            settings.DisableSharedFavorites = rdmoSettings.DisableSharedFavorites;
            settings.DisableLocalPassword = rdmoSettings.DisableLocalPassword;
            settings.DisablePasswordVariable = rdmoSettings.DisablePasswordVariable;
            settings.DisableSharedPassword = rdmoSettings.DisableSharedPassword;

            settings.OfflineModeExpiration = rdmoSettings.OfflineModeExpiration;

            settings.PasswordClipboard = rdmoSettings.PasswordClipboard;
            settings.PasswordHistory = rdmoSettings.PasswordHistory;

            return settings;
        }

        /// <summary>
        /// Supplies the key used by the Password property. Changing it makes every SafePassword
        /// stored under the old key unreadable.
        /// </summary>
        private static string GetCLHash()
        {
            return "ENCRYPTION_KEY_PLACEHOLDER";
        }

        private static void AssertBeforeGetConnections()
        {
            if (!ApplicationService.IsInternetConnected)
            {
                if (OptionManager.Options.DisableInternetCheck)
                {
                    throw new Exception("No internet connection is available.");
                }
            }
        }

        /// <summary>
        /// Returns InvalidLicenseKey without contacting the server when there is no client.
        /// Otherwise the server's answer is returned unchanged.
        /// </summary>
        public RDMOApplyLicenseResult ApplyLicense(string key)
        {
            if (this.Client == null)
            {
                return RDMOApplyLicenseResult.InvalidLicenseKey;
            }
            return this.Client.ApplyLicense(key);
        }

        /// <summary>
        /// After the base copy, this instance's own values are written onto the given data source,
        /// but only when it is also of this type. Password goes through the property, so it is
        /// encrypted again with the same key.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            if (!(dataSource is RDMOConnectionDataSource source))
            {
                return;
            }


            source.DataSourceID = this.DataSourceID;
            source.DataSourceName = this.DataSourceName;
            source.Password = this.Password;
            source.UseDefaultDaldevelOnlineCredentials = this.UseDefaultDaldevelOnlineCredentials;
            source.AlwaysAskForPassword = this.AlwaysAskForPassword;
            source.PromptForUserName = this.PromptForUserName;
            source.PromptForOfflineMode = this.PromptForOfflineMode;
            source.SessionCachingType = this.SessionCachingType;
            source.UserName = this.UserName;
            source.Server = this.Server;
            source.SubscriptionType = this.SubscriptionType;
            source.PrivateVaultConnectionType = this.PrivateVaultConnectionType;
            source.FileName = this.FileName;
        }

        /// <summary>
        /// Each imported entry gets a new ID, so it cannot collide with an ID already in this data
        /// source. A null array returns null.
        /// </summary>
        public override Connection[] BeforeImportFromFile(Connection[] connections)
        {
            if (connections == null)
            {
                return null;
            }
            foreach (var connection in connections)
            {
                connection.ID = Guid.NewGuid();
            }
            return connections;
        }

        /// <summary>
        /// Hands the credentials remembered from the last successful login to a child drive data
        /// source, and turns off prompting and default credentials on it. Does nothing while not
        /// logged in.
        /// </summary>
        internal void ForEachDrive(DaldevelOnlineDriveConnectionDataSource child)
        {
            if (!this.IsLogged)
            {
                return;
            }

            child.Password = StringUtils.FromSecureString(this.previousPassword);
            child.UserName = StringUtils.FromSecureString(this.previousUserName);
            child.AlwaysAskForPassword = false;
            child.UseDefaultDaldevelOnlineCredentials = false;
        }

        /// <summary>
        /// The base credentials are cleared first, then this type's own user name and encrypted
        /// password.
        /// </summary>
        public override void ClearCredentials()
        {
            base.ClearCredentials();

            this.Password = string.Empty;
            this.UserName = string.Empty;
        }

        public override bool DeleteConnection(Connection connection)
        {
            return this.Client.DeleteConnection(connection);
        }

        /// <summary>
        /// Besides the base behaviour, drops the stored encrypted password and sets always-ask, so
        /// the next Login has to prompt.
        /// </summary>
        public override void DisableDataSourcePassword()
        {
            base.DisableDataSourcePassword();

            this.SafePassword = string.Empty;
            this.AlwaysAskForPassword = true;
        }

        private static DebugStopwatch OpenCustomStopWatch()
        {
            return DebugStopwatchManager.Create("OpenConnectionList", true, ProfilerLevel.LoadUnload);
        }

        /// <summary>
        /// The "MT" suffix keeps multi-threaded and single-threaded timings under separate
        /// stopwatch names.
        /// </summary>
        private static DebugStopwatch OpenDecryptStopWatch(DebugStopwatch parent)
        {
            return DebugStopwatchManager.Create("DecryptConnection" + (RunMultiThreaded ? "MT" : string.Empty), parent, false, false);
        }

        private static DebugStopwatch OpenDeserializeStopWatch(DebugStopwatch parent)
        {
            return DebugStopwatchManager.Create("DeserializeConnection" + (RunMultiThreaded ? "MT" : string.Empty), parent, false, false);
        }

        /// <summary>
        /// Checks connectivity, takes the raw records from the stash or from the server, decrypts
        /// and deserializes them, logs the counts, and releases the intermediate records.
        /// </summary>
        public override Connection[] GetConnections()
        {
            using (DebugStopwatchManager.Create("TeamConnectionDataSource.GetConnections"))
            {
                List<CachedConnectionInfo> cachedConnections;
                List<Connection> connections;

                using (DebugStopwatchManager.Create("GetAllOpenConnections"))
                {
                    // The check runs before any server call, so a failure surfaces as an exception
                    // before any data is requested.
                    AssertBeforeGetConnections();
                }

                // Stashed data from GetDataSourceSettings is used once and then cleared, which
                // forces the next load to query the server.
                if (this.dataSourceSettingsConnectionData != null)
                {
                    using (DebugStopwatchManager.Create("TransformConnectionCache"))
                    {
                        cachedConnections = this.dataSourceSettingsConnectionData.Select((x) => new CachedConnectionInfo { ConnectionInfo = x }).ToList();
                        this.dataSourceSettingsConnectionData = null;
                    }
                }
                else
                {
                    using (DebugStopwatchManager.Create("GetConnectionsEx"))
                    {
                        // Sends the current cache version to the server and stores the version it
                        // returns, so the next call can ask from that point.
                        var updateInfo = this.Client.GetConnectionsEx(this.ConnectionCacheVersion);
                        cachedConnections = updateInfo.Connections.Select((x) => new CachedConnectionInfo { ConnectionInfo = x.ToRDMO() }).ToList();
                        this.ConnectionCacheVersion = updateInfo.Version;
                    }
                }

                LogManager.LogDebug(DebugStopwatchManager.IndentMessage("Total connections: {0}", cachedConnections.Count), DebugLevel.Connection);

                connections = new List<Connection>();

                DecryptAndDeserializeConnections(cachedConnections, connections);

                LogManager.LogDebug(DebugStopwatchManager.IndentMessage("Total decrypted connections: {0}", connections.Count), DebugLevel.Connection);
                // Normal entries are the fully downloaded ones. Shared entries are the
                // placeholders built in DecryptAndDeserializeConnections, which the next log line
                // counts when intelligent caching is on.
                LogManager.LogDebug(DebugStopwatchManager.IndentMessage("Unique connections: {0}", connections.Count(x => x.IntelligentCacheAction == IntelligentCacheAction.Normal)), DebugLevel.IntelligentCache);

                if (this.SessionCachingType == SessionCachingType.IntelligentCaching)
                {
                    LogManager.LogDebug(DebugStopwatchManager.IndentMessage("Shared connections: {0}", connections.Count(x => x.IntelligentCacheAction == IntelligentCacheAction.Shared)), DebugLevel.IntelligentCache);
                }

                cachedConnections.ForEach(x => x.Cleanup());

                return connections.ToArray();
            }
        }

        /// <summary>
        /// Wraps a cached record for decryption. Object points back to the record, so the decrypted
        /// Connection can be written onto it afterwards.
        /// </summary>
        private static DatabaseConnectionInformation OpenDatabaseConnectionInformation(CachedConnectionInfo cachedConnection)
        {
            return new DatabaseConnectionInformation
            {
                ConnectionID = cachedConnection.ConnectionInfo.ID,
                Value = cachedConnection.ConnectionInfo.Data,
                Object = cachedConnection,
                SecurityGroup = cachedConnection.ConnectionInfo.SecurityGroup,
                AttachmentCount = cachedConnection.ConnectionInfo.AttachmentCount,
                AttachmentPrivateCount = cachedConnection.ConnectionInfo.AttachmentPrivateCount,
                TodoOpenCount = cachedConnection.ConnectionInfo.TodoOpenCount,
            };
        }

        /// <summary>
        /// Works in two passes. First, one bulk call decrypts and deserializes every record, and
        /// the results are copied back onto the cached records. Second, each record is handled in
        /// turn: shared placeholders are built from metadata, the rest are checked by
        /// DecryptConnection, and server values are applied before the connection is added.
        /// </summary>
        private void DecryptAndDeserializeConnections(List<CachedConnectionInfo> cachedConnections, List<Connection> connections)
        {
            using (var openFullStopWatch = OpenCustomStopWatch())
            using (var openDeserializeStopWatch = OpenDeserializeStopWatch(openFullStopWatch))
            using (var openDecryptStopWatch = OpenDecryptStopWatch(openFullStopWatch))
            {
                var files = cachedConnections.Select((c) => new DatabaseConnectionInformation
                {
                    ConnectionID = c.ConnectionInfo.ID,
                    Value = c.ConnectionInfo.Data,
                    Object = c,
                    SecurityGroup = c.ConnectionInfo.SecurityGroup,
                    AttachmentCount = c.ConnectionInfo.AttachmentCount,
                    AttachmentPrivateCount = c.ConnectionInfo.AttachmentPrivateCount,
                    TodoOpenCount = c.ConnectionInfo.TodoOpenCount,
                }).ToList();

                // The bulk call sets Connection on each wrapper, and the next line copies it back
                // through the Object reference. DecryptConnection depends on that in
                // multi-threaded mode.
                DatabaseConnectionInformation.DecryptAndDeserializeData(this, files);
                files.ForEach(x => ((CachedConnectionInfo)x.Object).Connection = x.Connection);

                foreach (var cachedConnection in cachedConnections)
                {
                    var connectionInfo = cachedConnection.ConnectionInfo;
                    // A record with no data that is marked Shared is not decrypted. A lightweight
                    // connection is built from the unencrypted metadata alone, and its Shared
                    // action is kept.
                    if (String.IsNullOrEmpty(connectionInfo.Data))
                    {
                        if (connectionInfo.IntelligentCacheAction == IntelligentCacheAction.Shared)
                        {
                            var shareConnection = new Connection
                            {
                                ID = connectionInfo.ID,
                                SecurityGroup = connectionInfo.SecurityGroup?.ToString(),
                                Name = connectionInfo.MetaData.Name,
                                Group = connectionInfo.MetaData.Group,
                                ConnectionType = connectionInfo.MetaData.ConnectionType,
                                IntelligentCacheAction = connectionInfo.IntelligentCacheAction,
                            };
                            connections.Add(shareConnection);
                            continue;
                        }
                    }

                    // Only logs. It has no effect on which records are decrypted.
                    CachedConnectionInfo_BeforeDecryptConnectionEvent(cachedConnection);
                    // Records that fail to decrypt or deserialize are dropped silently, so the
                    // returned count can be lower than the number of records.
                    if (DecryptConnection(cachedConnection, openDecryptStopWatch, openDeserializeStopWatch))
                    {
                        var connection = cachedConnection.Connection;
                        {
                            // The server's ID, group, folder and cache action override whatever
                            // was inside the encrypted payload.
                            connection.ID = connectionInfo.ID;
                            connection.SecurityGroup = connectionInfo.SecurityGroup?.ToString();
                            connection.Group = connectionInfo.MetaData.Group;
                            connection.IntelligentCacheAction = connectionInfo.IntelligentCacheAction;
                            if (!connection.SharedTemplate)
                            {
                                // Always use live name instead of cached name
                                connection.Name = connectionInfo.MetaData.Name;
                            }
                            connections.Add(connection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs only when multi-threaded loading is on, the bulk pass left Connection null, and
        /// connection debugging is enabled.
        /// </summary>
        private static void CachedConnectionInfo_BeforeDecryptConnectionEvent(CachedConnectionInfo cachedConnection)
        {
            if (RunMultiThreaded)
            {
                if (cachedConnection.Connection == null)
                {
                    if (OptionManager.Options.IsDebugLevel(DebugLevel.Connection))
                    {
                        var data = cachedConnection.Data;
                        if (string.IsNullOrEmpty(data))
                        {
                            data = cachedConnection.ConnectionInfo.Data;
                            if (string.IsNullOrEmpty(data))
                            {
                                data = "EMPTY";
                            }
                        }
                        // Keeps log lines short: a 30-character value is logged as its first 20
                        // characters plus "...", while a 12-character value is logged as is.
                        data = data.Length < 20 ? data : data.Substring(0, 20) + "...";
                        LogManager.LogDebug($"Preparing connection {cachedConnection.ConnectionInfo.ID} data:'{data}' connection:'{(string.IsNullOrEmpty(cachedConnection.Data) ? "CACHED" : "ENCRYPTED")}'", DebugLevel.Connection);
                    }
                }
            }
        }

        /// <summary>
        /// Asks the server only when the stored value is null or all zero. A null answer gives
        /// eight zero bytes to the caller and leaves the field null, so the next call asks the
        /// server again.
        /// </summary>
        private byte[] GetMaxSessionVersion()
        {
            if (this.lastCurrentMaxVersion == null || this.lastCurrentMaxVersion.SequenceEqual(new byte[8]))
            {
                this.lastCurrentMaxVersion = this.Client.GetMaxSessionVersion();
            }
            if (this.lastCurrentMaxVersion == null)
            {
                return new byte[8];
            }
            return this.lastCurrentMaxVersion;
        }

        /// <summary>
        /// Copies the server's attachment, log and sharing permissions into the sub data sources. A
        /// null answer returns early and leaves the previous flags in place.
        /// </summary>
        private void GetDataSourceInfo()
        {
            this.DataSourceInfo = this.Client.GetDataSourceInfo();
            if (this.DataSourceInfo == null)
            {
                return;
            }

            this.RDMOAttachment.DataSourceAllowAttachments = this.DataSourceInfo.AllowAttachments;
            this.RDMOLog.DataSourceAllowConnectionLogs = this.DataSourceInfo.AllowConnectionLogs;
            this.RDMOSecurity.DataSourceAllowSharing = this.DataSourceInfo.AllowSharing;
        }

        /// <summary>
        /// Returns a table with four columns in all cases. The server is queried only when both
        /// userName and serverUrl are non-empty; otherwise the table has no rows. AcceptChanges
        /// marks the added rows as unchanged.
        /// </summary>
        public Core.DataTable GetDataSources(string serverUrl, string userName, string password)
        {
            var dt = new Core.DataTable();
            dt.Columns.Add("DataSourceID");
            dt.Columns.Add("Name");
            dt.Columns.Add("Description");
            dt.Columns.Add("SubscriptionType");

            var sources = new RDMODataSourceInfo[0];

            if (!string.IsNullOrEmpty(userName))
            {
                if (!String.IsNullOrEmpty(serverUrl))
                {
                    sources = this.Client.GetDataSources(userName, password);
                }
            }
            if (sources != null)
            {
                foreach (var source in sources)
                {
                    dt.Rows.Add(source.ID, source.Name, source.Description, source.SubscriptionType);
                }

            }

            dt.AcceptChanges();

            return dt;
        }

        /// <summary>
        /// Prepares the client, checks connectivity and clears any old stash before requesting
        /// settings and connections together in one call.
        /// </summary>
        public override DataSourceSettings GetDataSourceSettings()
        {
            this.Client.PrepareLogin();
            AssertBeforeGetConnections();
            this.dataSourceSettingsConnectionData = null;

            var settings = this.Client.GetDataSourceSettingsAndConnectionsEx(this.ConnectionCacheVersion);
            if (this.Client != null)
            {
                // A cancelled login prompt inside the client surfaces here as a cancel exception,
                // before the result is used.
                if (this.Client.UserCanceled)
                {
                    throw new UserCancelConnectionException();
                }
            }

            if (settings.IncludeConnections)
            {
                LogManager.LogDebug(string.Format("Connections received with the data source settings: {0}", settings.Connections.Length), DebugLevel.Connection);
                this.dataSourceSettingsConnectionData = settings.Connections.ToRDMOs();
                // The cache ID is taken from the field that matches the caching type.
                // HasSecurityChanged compares against the same field later.
                this.ConnectionCacheID = this.SessionCachingType == SessionCachingType.IntelligentCaching ? settings.IntelligentCacheID : settings.ConnectionCacheID;
                this.ConnectionCacheVersion = settings.Version;
            }

            return ToDataSourceSettings(settings);
        }

        /// <summary>
        /// Any empty argument gives None. A null or empty list from the server gives Free.
        /// Otherwise the data source whose ID matches, ignoring case, decides the result, and no
        /// match gives None.
        /// </summary>
        public RDMOSubscriptionType GetDataSourceSubscriptionType(string serverUrl, string userName, string password, string dataSourceID)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(serverUrl) || string.IsNullOrEmpty(dataSourceID))
            {
                return RDMOSubscriptionType.None;
            }

            var sources = this.Client.GetDataSources(userName, password);
            if (ArrayUtils.IsNullOrEmpty(sources))
            {
                return RDMOSubscriptionType.Free;
            }

            foreach (var source in sources)
            {
                if (string.Compare(source.ID.ToString(), dataSourceID, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return RDMOManager.ToRDMOSubscriptionType(source.SubscriptionType);
                }
            }

            return RDMOSubscriptionType.None;
        }

        /// <summary>
        /// In multi-threaded mode, a connection already filled by the bulk pass is accepted as is.
        /// Otherwise the record is decrypted and then deserialized, and false is returned if either
        /// step yields nothing. The two stopwatches run only around their own step.
        /// </summary>
        private bool DecryptConnection(CachedConnectionInfo cachedConnection, DebugStopwatch stopWatch1, DebugStopwatch stopWatch2)
        {
            if (!RunMultiThreaded || cachedConnection.Connection == null)
            {
                var debug = cachedConnection.Connection == null && OptionManager.Options.IsDebugLevel(DebugLevel.Connection);
                var conection = OpenDatabaseConnectionInformation(cachedConnection);
                stopWatch1.Run(false);
                conection.DecryptData(this, false);
                stopWatch1.Pause();

                if (debug)
                {
                    LogManager.LogDebug($"Case #1 Decrypt failed:{string.IsNullOrEmpty(conection.Data)}", DebugLevel.Connection);
                }

                if (string.IsNullOrEmpty(conection.Data))
                {
                    return false;
                }
                
                stopWatch2.Run(false);
                conection.DeserializeData(false);
                ((CachedConnectionInfo)conection.Object).Connection = conection.Connection;
                stopWatch2.Pause();

                if (debug)
                {
                    LogManager.LogDebug($"Case #2 Deserialize failed:{cachedConnection.Connection == null}", DebugLevel.Connection);
                }

                if (cachedConnection.Connection == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A null result from the client is returned as null, meaning the outcome is unknown. A
        /// failed save shows the error, yet Exists is still returned.
        /// </summary>
        public override System.Nullable<bool> SaveConnection(Connection connection)
        {
            using (DebugStopwatchManager.Create("RDMO_SaveConnection", true, ProfilerLevel.LoadUnload))
            {
                var result = this.Client.SaveConnection(ToRDMOConnectionInfo(this, connection, SecurityProviderManager.Provider));
                if (result == null)
                {
                    return null;
                }
                if (result.Result != SaveResult.Succeeded)
                {
                    RDMOManager.ShowSaveResultError(result.Result, result.ErrorMessage);
                }

                return result.Exists;
            }
        }

        public override void SaveConnectionOverrides(string content)
        {
            // The overrides are stored under the current user's info ID, or Guid.Empty when there
            // is none.
            var info = new RDMOConnectionOverrideInfo { Data = content, ID = Managers.SecurityManager.UserInfoID ?? Guid.Empty };
            this.Client.SaveConnectionOverride(info);
        }

        /// <summary>
        /// Every connection is encrypted with the current security provider before sending. Returns
        /// true only on Succeeded, after showing any error.
        /// </summary>
        public override bool SaveConnections(Connection[] connections)
        {
            var result =  this.Client.SaveConnections(RDMOConnectionDataSource.ToRDMOConnectionInfos(this, connections, SecurityProviderManager.Provider));

            if (result.Result != SaveResult.Succeeded)
            {
                RDMOManager.ShowSaveResultError(result.Result, result.ErrorMessage);
            }
            return result.Result == SaveResult.Succeeded;
        }

        /// <summary>
        /// The converted settings carry the full serialized snapshot as well as the individual
        /// fields.
        /// </summary>
        public override void SaveDataSourceSettings(DataSourceSettings dataSourceSettings)
        {
            var result = this.Client.SaveDataSourceSettings(ToRDMODataSourceSettings(dataSourceSettings));
        }

        public RDMODriveDataSourceInfo[] GetDriveDataSources()
        {
            return this.Client.GetDriveDataSources();
        }

        /// <summary>
        /// Turns the three server permission flags into string tokens, so they can be saved for
        /// offline use and restored by SetOfflineValues.
        /// </summary>
        public override List<string> GetOfflineValues()
        {
            var values = new List<string>();

            if (this.RDMOAttachment.DataSourceAllowAttachments)
            {
                values.Add("RDA_AllowAttachments");
            }

            if (this.RDMOLog.DataSourceAllowConnectionLogs)
            {
                values.Add("RDA_AllowConnectionLogs");
            }

            if (this.RDMOSecurity.DataSourceAllowSharing)
            {
                values.Add("RDA_AllowSharing");
            }

            return values;
        }

        /// <summary>
        /// A missing token sets its flag to false. A null list leaves all flags unchanged.
        /// </summary>
        public override void SetOfflineValues(List<string> values)
        {
            if (values == null)
            {
                return;
            }

            if (this.RDMOAttachment != null)
            {
                this.RDMOAttachment.DataSourceAllowAttachments = values.Contains("RDA_AllowAttachments");
            }

            if (this.RDMOLog != null)
            {
                this.RDMOLog.DataSourceAllowConnectionLogs = values.Contains("RDA_AllowConnectionLogs");
            }

            if (this.RDMOSecurity != null)
            {
                this.RDMOSecurity.DataSourceAllowSharing = values.Contains("RDA_AllowSharing");
            }
        }

        /// <summary>
        /// Returns true, meaning changed, when there is nothing to compare against. When there is
        /// no cache ID (offline start), the ID and version are first taken from the offline engine.
        /// Then the stored ID is compared with the server's, ignoring case.
        /// </summary>
        public override bool HasSecurityChanged()
        {
            if (String.IsNullOrEmpty(this.ConnectionCacheID))
            {
                // Offline
                if (this.OfflineEngine == null)
                {
                    return true;
                }
                if (this.OfflineEngine.CacheID == Guid.Empty)
                {
                    return true;
                }

                this.ConnectionCacheID = this.OfflineEngine.CacheID.ToString();
                this.ConnectionCacheVersion = this.OfflineEngine.Version;
            }

            if (String.IsNullOrEmpty(this.ConnectionCacheID))
            {
                return true;
            }

            var cacheInfo = this.Client.GetConnectionCacheIDAndVersion();
            // Also keeps the server's max version, so HasSessionChanged can compare against it
            // without another request.
            this.lastCurrentMaxVersion = cacheInfo.Version;

            if (this.SessionCachingType == SessionCachingType.IntelligentCaching)
            {
                return !this.ConnectionCacheID.AreCaseInsensitiveEquals(cacheInfo.IntelligentCacheID);
            }

            return
                !this.ConnectionCacheID.AreCaseInsensitiveEquals(cacheInfo.ConnectionCacheID);
        }

        /// <summary>
        /// With intelligent caching, compares the stored version with the server's max session
        /// version. Otherwise the base check decides.
        /// </summary>
        public override bool HasSessionChanged()
        {
            if (this.SessionCachingType == SessionCachingType.IntelligentCaching)
            {
                if (this.SupportIntelligentCaching)
                {
                    var maxVersion = GetMaxSessionVersion();
                    return !this.VersionEqual(maxVersion);
                }
            }

            return base.HasSessionChanged();
        }

        /// <summary>
        /// The base lock always runs, but IsLocked is set only when locking is allowed.
        /// </summary>
        public override void Lock()
        {
            base.Lock();
            if (this.AllowLock)
            {
                this.IsLocked = true;
            }
        }

        /// <summary>
        /// Does nothing when already logged in. It first tries a silent login with stored or
        /// default credentials. If that is not possible or fails, it falls back to remembered
        /// credentials or a login dialog. Each login result is then mapped to state changes, a
        /// message, or an exception.
        /// </summary>
        public override void Login()
        {
            if (this.IsLogged)
            {
                return;
            }

            this.Client.PrepareLogin();

            // Stays true until a silent login succeeds or returns GracePeriod. While true, the
            // code below takes the credential-gathering path and logs in a second time.
            var debugMode = true;

            this.LoginInfo = null;

            var username = UserName.ExpandVariables();
            var password = Password.ExpandVariables();

            // With the default-credentials flag, the application-wide account is used, and signing
            // it in if needed. If that sign-in is declined, the client is marked cancelled and the
            // method returns without logging in.
            if (this.UseDefaultDaldevelOnlineCredentials)
            {
                if (!RDMOManager.IsLogged)
                {
                    if (!RDMOManager.Login(!OptionManager.Options.RDMOAutomaticSignIn))
                    {
                        this.Client.UserCanceled = true;
                        return;
                    }
                }

                username = RDMOManager.LoggedUserName;
                password = RDMOManager.LoggedPassword;
            }

            // The silent attempt is made only with default credentials, or when neither the
            // password nor the user name has to be prompted.
            if (this.UseDefaultDaldevelOnlineCredentials || (!this.AlwaysAskForPassword && !this.PromptForUserName))
            { 
                UIService.ShowWaitProgress(Properties.MsgResources.ConnectingToRemoteDesktopManagerOnline, () => { this.LoginInfo = this.Client.Login(username, password, this.DataSourceID); });


                if (this.LoginInfo.Result == RDMOLoginResult.AuthenticationSuccessful || this.LoginInfo.Result == RDMOLoginResult.GracePeriod)
                {
                    debugMode = false;
                }
            }

            if (debugMode || this.AlwaysAskForPassword || this.PromptForUserName)
            {
                var allowDataSourcePassword = !DataSourceManager.DataSourceSettings.DisableDataSourcePassword;

                // An empty user name is filled from the one remembered at the last successful
                // login.
                if (String.IsNullOrEmpty(username))
                {
                    if (!previousUserName.IsNullOrEmpty())
                    {
                        username = previousUserName.FromSecureString();
                    }
                }

                if (debugMode)
                {
                    // Reuses the application-wide password only when data source passwords are
                    // allowed, the default-credentials flag is on, and the signed-in user matches
                    // this UserName.
                    var useLoggedPassword = allowDataSourcePassword
                        && RDMOManager.LoggedUserName == this.UserName && RDMOManager.IsLogged
                        && this.UseDefaultDaldevelOnlineCredentials;

                    if (useLoggedPassword)
                    {
                        password = RDMOManager.LoggedPassword;
                    }
                    else if (!previousPassword.IsNullOrEmpty())
                    {
                        password = previousPassword.FromSecureString();
                    }
                    else
                    {

                        // The dialog is pre-filled unless the matching prompt flag is set.
                        // Cancelling marks the client cancelled, clears the ready flag, and
                        // returns without logging in.
                        var response = UIService.ShowRDMOLogin(this.PromptForUserName ? string.Empty : username, this.PromptForPassword ? string.Empty : password, false);

                        if (response.Canceled)
                        {
                            this.Client.UserCanceled = true;
                            ConnectionManager.IsReady = false;
                            return;
                        }

                        username = response.Email;
                        password = response.Password;
                    }
                }
            }

            if (debugMode)
            {
                UIService.ShowWaitProgress(Properties.MsgResources.ConnectingToRemoteDesktopManagerOnline, () => { this.LoginInfo = this.Client.Login(username, password, this.DataSourceID); });
            }

            // Every case below either sets the logged-in state or throws.
            // UserCancelConnectionException is used for problems with the data source or
            // subscription, and ActionFailedRetryException for problems with the user or
            // credentials that another attempt could solve.
            RDMOManager.ProcessMessages(this.LoginInfo);
            switch (this.LoginInfo.Result)
            {
                case RDMOLoginResult.AuthenticationSuccessful:
                case RDMOLoginResult.GracePeriod:
                    // Keeps a hash of the password and the user name, so the same credentials can
                    // be checked while offline.
                    SecurityService.OfflineHash = EncryptionService.CreateHash(password);
                    SecurityService.OfflineUserName = username;
                    this.Client.PersistHeader(this.LoginInfo);
                    base.IsLogged = true;
                    // The credentials are remembered only on success, so a failed attempt never
                    // replaces the last working pair.
                    this.previousPassword = password.ToSecureString();
                    this.previousUserName = username.ToSecureString();
                    if (this.LoginInfo.Result == RDMOLoginResult.GracePeriod)
                    {
                        UIService.ShowMessage(Properties.MsgResources.YourRemoteDesktopManagerOnlineSubscriptionIsExpiredYouAreInGracePeriod);
                    }
                    this.GetDataSourceInfo();
                    break;
                case RDMOLoginResult.DataSourceDisabled:
                    UIService.ShowRDMOExpiredSubscriptionMessage(Properties.MsgResources.YourRemoteDesktopManagerOnlineDataSourceIsDisabled);
                    throw new UserCancelConnectionException();
                case RDMOLoginResult.Expired:
                    UIService.ShowRDMOExpiredSubscriptionMessage(Properties.MsgResources.YourRemoteDesktopManagerOnlineDataSourceSubscriptionIsExpiredOnlyTheOwnerCanConnect);
                    throw new UserCancelConnectionException();
                case RDMOLoginResult.InvalidLicense:
                    base.IsLogged = false;
                    var result = UIService.ShowErrorMessage(Properties.MsgResources.TheCurrentDataSourceSubscriptionIsInvalid, false);
                    throw new UserCancelConnectionException();
                case RDMOLoginResult.LimitationReached:
                    base.IsLogged = false;
                    result = UIService.ShowErrorMessage(Properties.MsgResources.TooManyUsersConfiguredForTheCurrentRemoteDesktopManagerOnlineSubscription, false);
                    throw new UserCancelConnectionException();
                case RDMOLoginResult.UserDisabled:
                    base.IsLogged = false;
                    result = UIService.ShowErrorMessage(Properties.MsgResources.TheUserIsDisabled, false);
                    throw new ActionFailedRetryException();
                case RDMOLoginResult.UserLockedOut:
                    base.IsLogged = false;
                    result = UIService.ShowErrorMessage(Properties.MsgResources.TheUserIsLocked, false);
                    throw new ActionFailedRetryException();
                case RDMOLoginResult.UserNotFound:
                    UIService.ShowErrorMessage(Properties.MsgResources.TheUserIsNotFound, false);
                    base.IsLogged = false;
                    throw new ActionFailedRetryException();
                case RDMOLoginResult.UserNotApproved:
                    base.IsLogged = false;
                    result = UIService.ShowErrorMessage(Properties.MsgResources.TheUserIsNotApproved, false);
                    throw new ActionFailedRetryException();
                case RDMOLoginResult.DataSourceNotFound:
                    base.IsLogged = false;
                    result = UIService.ShowErrorMessage(Properties.MsgResources.InvalidOrDeletedDataSource, false);
                    throw new UserCancelConnectionException();
                default:
                    base.IsLogged = false;
                    result = UIService.ShowErrorMessage(Properties.MsgResources.InvalidUserNameOrPasswordPleaseVerifyYourCredentials, false);
                    throw new ActionFailedRetryException();
            }
        }

        /// <summary>
        /// Resets the web client every time. The remembered password is dropped only when
        /// resetCredentials is true, and the remembered user name is always kept.
        /// </summary>
        public override void Logoff(bool resetCredentials = true)
        {
            this.IsLogged = false;
            this.Client.ResetWebClient();
            if (resetCredentials)
            {
                this.previousPassword = null;
            }
        }

        public override void RestUserCache()
        {
            base.RestUserCache();
            // Logs off but keeps the remembered credentials, so the next Login can succeed without
            // prompting.
            this.Logoff(false);
        }

        /// <summary>
        /// The dirty flag is set first and stays set if any early return below fires, including a
        /// change in either prompt flag. It is cleared again only when the prompt flags match and
        /// none of the OriginalCompare calls returns true.
        /// </summary>
        public override void OfflineCacheDirty(BaseConnectionDataSource original)
        {
            base.OfflineCacheDirty(original);
            if (this.IsOfflineCacheDirty)
            {
                return;
            }

            if (!(original is RDMOConnectionDataSource originalSource))
            {
                return;
            }

            this.IsOfflineCacheDirty = true;

            if (originalSource.PromptForPassword != this.PromptForPassword)
            {
                return;
            }
            if (originalSource.PromptForUserName != this.PromptForUserName)
            {
                return;
            }
            if (OriginalCompare(originalSource.DataSourceID, this.DataSourceID))
            {
                return;
            }
            if (OriginalCompare(originalSource.SafePassword, this.SafePassword))
            {
                return;
            }
            if (OriginalCompare(originalSource.Server, this.Server))
            {
                return;
            }
            if (OriginalCompare(originalSource.UserName, this.UserName))
            {
                return;
            }
            this.IsOfflineCacheDirty=false;
        }

        protected override AttachmentSubDataSource CreateAttachmentSubDataSource()
        {
            return new RDMOAttachmentSubDataSource();
        }

        protected override InformationSubDataSource CreateInformationSubDataSource()
        {
            return new RDMOInformationSubDataSource();
        }

        protected override LogSubDataSource CreateLogSubDataSource()
        {
            return new RDMOLogSubDataSource();
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new RDMOSecuritySubDataSource();
        }

        /// <summary>
        /// An empty server gives false, and a disabled ping method counts as online without a
        /// request. Any exception is logged silently and treated as offline.
        /// </summary>
        public override bool PingOnline()
        {
            try
            {
                if (string.IsNullOrEmpty(this.Server))
                {
                    return false;
                }
                if (this.PingOnlineMethod == PingOnlineMethod.Disabled)
                {
                    return true;
                }
                return PingManager.IsUrlOnlineAndroid(this.Server);
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogSilentError(ex);
                return false;
            }
        }

        public override bool ShouldSerializeTwoFactorInfo()
        {
            return true;
        }

        /// <summary>
        /// No schema upgrade is performed, so this always reports success.
        /// </summary>
        public override bool Upgrade(bool silent, LogManager.LogMessageDelegate logMessage = null)
        {
            return true;
        }
    }
}
