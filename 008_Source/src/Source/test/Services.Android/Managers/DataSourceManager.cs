/*
 * Static helpers around the active connection data source, which lives in
 * ConnectionManager.DataSource and is read by most properties here, and around the configured data
 * sources kept in OptionManager.Options. Selection, lookup by ID or DBID, deletion and one-time
 * migration all work on that options list, and changes are persisted through
 * OptionManager.SaveOptions or SaveOptionExtension. Policies from the server-side
 * DataSourceSettings are applied to local options. System messages are shown unless the user chose
 * to hide that exact text. Per-data-source session states and PowerShell credentials are held in
 * in-memory lists, and Tick forwards to the data source's own Tick once every 31 calls.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class DataSourceManager
    {
        /// <summary>
        /// Counts Tick calls since the last forwarded tick; OnDataSourceChanged resets it to zero,
        /// so a newly changed data source waits a full cycle.
        /// </summary>
        static int m_dataSourceUpdateFlagTicker;
        /// <summary>
        /// In-memory only; AddPowerShellCredentials appends without checking for an existing entry
        /// with the same DataSourceId.
        /// </summary>
        private static readonly List<DataSourcePowerShellCredentials> m_powerShellCredentials = new List<DataSourcePowerShellCredentials>();
        /// <summary>
        /// Holds one state per data source, looked up by an uppercased ID in GetSessionState.
        /// </summary>
        private static readonly List<DataSourceSessionState> m_sessionStates = new List<DataSourceSessionState>();

        /// <summary>
        /// True only when all of these hold: a current data source exists, its security is
        /// supported, the app is not offline, it supports data source settings, and the role grants
        /// ConnectionsTree rights. Any failed check gives false.
        /// </summary>
        public static bool HasDataSourceAccess
        {
            get
            {
                if (DataSource != null && DataSource.Security != null && DataSource.Security.IsSupported && !OfflineManager.IsOffline)
                {
                    if (DataSource.IsDataSourceSettingsSupported)
                        return SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ConnectionsTree);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the position the data source held in the options list before removal, or -1 when
        /// the ID is empty, unknown or not in the list. A non-empty ID that is not a GUID makes the
        /// string overload of GetConnectionDataSource throw FormatException from new Guid.
        /// </summary>
        public static int DeleteConnectionDataSource(string connectionDataSourceId)
        {
            if (string.IsNullOrEmpty(connectionDataSourceId))
                return -1;

            var connectionDS = GetConnectionDataSource(connectionDataSourceId);
            if(connectionDS == null)
                return -1;

            int index = OptionManager.Options.DataSourceList.IndexOf(connectionDS);
            if (index == -1)
                return -1;

            // Only online drive and XML data sources carry a local file; other types leave this
            // empty and skip the file deletion.
            string fileToDelete = string.Empty;
            DaldevelOnlineDriveConnectionDataSource dofConnectionDataSource = connectionDS as DaldevelOnlineDriveConnectionDataSource;
            if (dofConnectionDataSource != null)
                fileToDelete = dofConnectionDataSource.FullFileName;
            else
            {
                XmlConnectionDataSource xmlConnectionDataSource = connectionDS as XmlConnectionDataSource;
                if (xmlConnectionDataSource != null)
                    fileToDelete = xmlConnectionDataSource.FullFileName;
            }

            if (!string.IsNullOrEmpty(fileToDelete))
            {
                // The file and the offline directory are deleted on background tasks that are not
                // awaited, so the method can remove the entry and save options before the deletion
                // ends; failures are only logged.
                var task = Task.Run(() =>
                {
                    try
                    {
                        if (File.Exists(fileToDelete))
                            File.Delete(fileToDelete);
                    }
                    catch (Exception ex)
                    {
                        LogService.LogSilentError(ex);
                    }
                });
            }

            string directory = string.Empty;
            // The offline cache folder is the directory part of the offline file name, and that
            // whole folder is deleted recursively.
            var filePath = FileManager.GetOfflineFileName(connectionDS);
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                directory = Path.GetDirectoryName(filePath);
            }

            if (!string.IsNullOrEmpty(directory))
            {
                var task = Task.Run(() =>
                {
                    try
                    {
                        if (Directory.Exists(directory))
                            Directory.Delete(directory, true);
                    }
                    catch (Exception ex)
                    {
                        LogService.LogSilentError(ex);
                    }
                });
            }

            // Removal and save happen after index was taken, so the returned index refers to the
            // list as it was before removal.
            bool result = OptionManager.Options.DataSourceList.Remove(connectionDS);
            OptionManager.SaveOptions();
            return index;
        }

        /// <summary>
        /// Returns null when no entry in the options list has this ID.
        /// </summary>
        public static BaseConnectionDataSource GetConnectionDataSource(Guid connectionDataSourceID)
        {
            return OptionManager.Options.DataSourceList.FirstOrDefault(x => x.ID == connectionDataSourceID);
        }

        public static BaseConnectionDataSource GetConnectionDataSource(string connectionDataSourceID)
        {
            if (string.IsNullOrWhiteSpace(connectionDataSourceID))
                return null;

            return GetConnectionDataSource(new Guid(connectionDataSourceID));
        }

        /// <summary>
        /// Shows the data source's system message at most once per distinct text. In order: an
        /// empty message clears any ignored entry for the DBID; a message equal to
        /// LastSystemMessage is skipped; a message whose SHA hash matches the stored ignored entry
        /// is skipped without updating LastSystemMessage. Otherwise the message is shown and
        /// remembered.
        /// </summary>
        public static void ProcessDataSourceSystemMessage(DataSourceSettings dataSourceSettings, BaseConnectionDataSource connectionDataSource)
        {
            if (string.IsNullOrEmpty(dataSourceSettings.SystemMessage))
            {
                RemoveFromIgnoredSystemMessageList(dataSourceSettings.DBID);
                return;
            }

            if (dataSourceSettings.SystemMessage == connectionDataSource.LastSystemMessage)
                return;


            // Only the hash is stored in the ignored list, so a changed text gives a different
            // hash and is shown again, even if the user chose to hide the previous one.
            var sha256Hash = EncryptionUtils.CreateSHAHash(dataSourceSettings.SystemMessage);

            // existingOnly is true here so that merely checking does not add an empty entry to the
            // option extension.
            var systemMessageInfo = GetIgnoredSystemMessage(dataSourceSettings, dataSourceSettings.DBID, true);
            if (systemMessageInfo?.Message == sha256Hash)
                return;

            if (UIService.ShowSystemMessage(dataSourceSettings.SystemMessage).DontShowMessageAgain)
            {
                // Without existingOnly this call creates and appends an entry when none exists;
                // the hash is then stored and the extension saved.
                systemMessageInfo = GetIgnoredSystemMessage(dataSourceSettings, dataSourceSettings.DBID);
                systemMessageInfo.Message = sha256Hash;
                OptionManager.SaveOptionExtension();
            }

            connectionDataSource.LastSystemMessage = dataSourceSettings.SystemMessage;
            if (string.IsNullOrEmpty(dataSourceSettings.SystemMessage))
                connectionDataSource.LastSystemMessage = string.Empty;
        }

        /// <summary>
        /// Leaves the current data source unchanged when the selection dialog returns nothing.
        /// </summary>
        public static void SelectDataSource()
        {
            var selected = UIService.SelectDataSource();
            if (selected != null)
            {
                ConnectionManager.DataSource = selected;
            }
        }

        /// <summary>
        /// Unlike the parameterless overload, this also records the ID as LastDataSourceGuid, but
        /// does not save options. Returns false when no data source has the ID.
        /// </summary>
        public static bool SelectDataSource(Guid dataSourceID)
        {
            foreach (var dataSource in OptionManager.Options.DataSources)
            {
                if (dataSource.ID == dataSourceID)
                {
                    ConnectionManager.DataSource = dataSource;
                    OptionManager.Options.LastDataSourceGuid = dataSourceID;
                    return true;
                }
            }
            return false;
        }

        public static event EventHandler DataSourceChanged;

        /// <summary>
        /// True for RDMS. For SQLServer it depends on the data source's AllowBetaDatabaseUpgrade
        /// flag, and the cast expects a SQLServer type data source to be a
        /// SQLServerConnectionDataSource. Every other type gives false.
        /// </summary>
        public static bool AllowDataSourceSettingsHistory
        {
            get
            {
                if (DataSource.DataSourceType == DataSourceType.RDMS)
                    return true;
                else if (DataSource.DataSourceType == DataSourceType.SQLServer)
                    return ((SQLServerConnectionDataSource)DataSource).AllowBetaDatabaseUpgrade;
                else
                    return false;
            }
        }
        /// <summary>
        /// Lazily creates and registers a state for the current data source on first access, so
        /// repeated reads return the same instance.
        /// </summary>
        public static DataSourceSessionState CurrentSessionState
        {
            get
            {
                var existingState = GetSessionState(DataSourceID);
                if (null == existingState)
                {
                    var newState = new DataSourceSessionState(DataSourceID);
                    AddSessionState(newState);
                    return newState;
                }
                else
                    return existingState;
            }
        }
        public static BaseConnectionDataSource DataSource { get { return ConnectionManager.DataSource; } }
        /// <summary>
        /// Null when no data source is selected; otherwise the GUID in its default string form.
        /// </summary>
        public static string DataSourceID
        {
            get
            {
                if (DataSource == null)
                    return null;

                return DataSource.ID.ToString();
            }
        }
        public static global::Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource[] DataSources { get { return OptionManager.Options.DataSources; } }
        public static DataSourceSettings DataSourceSettings { get { return ConnectionManager.DataSourceSettings; } }
        /// <summary>
        /// Zero when no root connection is loaded.
        /// </summary>
        public static int DataVersion
        {
            get
            {
                if (RootConnectionManager.HasRootConnection)
                    return RootConnectionManager.RootConnection.Root.DataVersion;

                return 0;
            }
        }
        /// <summary>
        /// Falls back to the data source's ID string when its DBID is empty, so a non-empty
        /// identifier comes back whenever a data source exists.
        /// </summary>
        public static string DBID
        {
            get
            {
                if (DataSource == null)
                    return null;

                if (string.IsNullOrEmpty(DataSource.DBID))
                {
                    return DataSource.ID.ToString();
                }
                else
                    return DataSource.DBID;
            }
        }

        public static bool DisableDataSourceChanged { get; set; }
        public static bool IsAdvancedDataSource
        {
            get
            {
                if (DataSource == null)
                    return false;
                return DataSource.IsAdvancedDataSource;
            }
        }
        public static bool IsDatabaseUpgradeRequired
        {
            get
            {
                if (DataSource == null)
                    return false;

                return DataSource.IsUpgradeRequired;
            }
        }
        public static bool IsLocked
        {
            get
            {
                if (DataSource == null)
                    return false;

                return DataSource.IsLocked;
            }
        }
        public static bool IsReadOnly { get { return DataSource == null ? false : DataSource.IsReadOnly; } }
        public static bool IsReady
        {
            get
            {
                return ConnectionManager.IsReady;
            }
        }
        /// <summary>
        /// True when ready; otherwise it reports the offline state.
        /// </summary>
        public static bool IsReadyOrOffline { get { return IsReady ? true : OfflineManager.IsOffline; } }

        /// <summary>
        /// When security is supported and a custom security object exists, its user settings win;
        /// in every other case the data source's own settings are returned. SaveUserSettings
        /// follows the same branching, so reads and writes target the same object.
        /// </summary>
        public static DataSourceUserSettings UserSettings
        {
            get
            {
                if (DataSource.Security.IsSupported)
                {
                    if (SecurityManager.CustomSecurity == null)
                    {
                        return DataSource.UserSettings;
                    }
                    else
                        return SecurityManager.CustomSecurity.UserSettings;
                }
                else
                    return DataSource.UserSettings;
            }
        }

        public static void AddPowerShellCredentials(DataSourcePowerShellCredentials credentials)
        {
            if (credentials == null)
                return;

            m_powerShellCredentials.Add(credentials);
        }

        /// <summary>
        /// Keeps one state per DataSourceId. A second state for the same ID is mapped onto the
        /// entry already in the list instead of being added, so holders of that entry keep a valid
        /// reference.
        /// </summary>
        public static void AddSessionState(DataSourceSessionState state)
        {
            if (null == state)
                return;

            var stateInList = GetSessionState(state.DataSourceId);

            if (null == stateInList)
            {
                m_sessionStates.Add(state);
                return;
            }
            MapObjectUtils.Map(state, stateInList);
        }

        /// <summary>
        /// Returns false only when login must stop: two-factor is forced but not configured on a
        /// data source without server-side two-factor, or the Google Authenticator prompt is
        /// cancelled or its setup fails. A null settings object or no current data source counts as
        /// success.
        /// </summary>
        public static bool ApplyPolicies(DataSourceSettings dataSourceSettings)
        {
            if (dataSourceSettings == null || DataSource == null)
                return true;

            if (!string.IsNullOrEmpty(dataSourceSettings.DBID))
            {
                DataSource.DBID = dataSourceSettings.DBID;
            }

            // Disabling the password is the only policy saved here; the option changes below are
            // left for the caller to save.
            if (dataSourceSettings.DisableDataSourcePassword)
            {
                DataSource.DisableDataSourcePassword();
                OptionManager.SaveOptions();
            }

            if (dataSourceSettings.ForceApplicationPasswordWindows)
            {
                if (!ApplicationSettingsManager.IsLocked)
                {
                    ApplicationSettingsManager.Lock("Login");
                }
            }

            if (dataSourceSettings.HideRegistration)
                OptionManager.Options.UseDefaultRegistration = false;

            // Auto-lock policies can only switch options on; a value other than
            // DefaultBoolean.True leaves the user's choice as it is.
            if (dataSourceSettings.AutoLockOnIdle == DefaultBoolean.True)
                OptionManager.Options.AutoLockOnIdle = true;

            if (dataSourceSettings.AutoLockOnWindowsLock == DefaultBoolean.True)
                 OptionManager.Options.AutoLockOnWindowsLock = true;

            if (dataSourceSettings.AutoLockOnStandby == DefaultBoolean.True)
                OptionManager.Options.AutoLockOnStandby = true;

            if (dataSourceSettings.AutoLockOnMinimize == DefaultBoolean.True)
                OptionManager.Options.AutoLockOnMinimize = true;

            // A timeout of zero or less means no policy, so the local timeout stays.
            if (dataSourceSettings.AutoLockTimeOut > 0)
                OptionManager.Options.AutoLockTimeOut = dataSourceSettings.AutoLockTimeOut;

            if (!DataSource.Security.IsTwoFactorServerSideSupported && dataSourceSettings.ForceDataSourceTwoFactor)
            {
                if (!DataSource.HasTwoFactorConfigured)
                {
                    UIService.ShowErrorMessage(MsgResources.NeedConfigureTwoFactorForDataSource);
                    return false;
                }
            }
            
            if (dataSourceSettings.ForceApplicationGoogleAuthentification)
            {
                if (string.IsNullOrEmpty(ApplicationSettingsManager.GoogleAuthenticatorKey))
                {
                    if (UIService.ShowQuestionMessage(MsgResources.YouNeedToHaveAGoogleAuthenticatorAccountToLogonDoYouWantToConfigureIt, UIResources.butConfigure, UIResources.butCancel) == DialogResult.Cancel)
                        return false;

                    // The key is stored on LockService only when configuration succeeds.
                    var gotInfo = new TwoFactorInfo();
                    if (!UIService.ConfigureGoogleAuthenticator(gotInfo))
                        return false;

                    LockService.GoogleAuthenticatorKey = gotInfo.Key;
                }
            }
            return true;
        }

        /// <summary>
        /// Only the current data source is restricted by its settings; any other data source, or a
        /// null one, may save its password.
        /// </summary>
        public static bool CanSaveDataSourcePassword(BaseConnectionDataSource dataSource)
        {
            if (DataSource == null || dataSource == null)
                return true;

            if (dataSource.ID != DataSource.ID)
                return true;

            return !DataSourceSettings.DisableDataSourcePassword;
        }

        public static DataSourceSettings CreateNewDataSourceSettings()
        {
            var settings = new DataSourceSettings();
            SetDefaultValueForNewSettings(settings);
            return settings;
        }

        /// <summary>
        /// Compares exactly against Guid.ToString, which yields lowercase, so an uppercase ID does
        /// not match here; FindDataSourceByDataSourceID ignores case. This overload searches
        /// ConnectionManager.DataSources rather than the options list.
        /// </summary>
        public static BaseConnectionDataSource FindDataSource(string id)
        {
            if (ArrayUtils.IsNullOrEmpty(ConnectionManager.DataSources))
                return null;

            foreach (BaseConnectionDataSource dataSource in ConnectionManager.DataSources)
            {
                if (dataSource.ID.ToString() == id)
                    return dataSource;
            }
            return null;
        }

        public static BaseConnectionDataSource FindDataSource(Guid id)
        {
            if (ArrayUtils.IsNullOrEmpty(ConnectionManager.DataSources))
                return null;

            foreach (BaseConnectionDataSource dataSource in ConnectionManager.DataSources)
            {
                if (dataSource.ID == id)
                    return dataSource;
            }
            return null;
        }

        public static BaseConnectionDataSource FindDataSourceByDataSourceID(string dataSourceID)
        {
            if (string.IsNullOrEmpty(dataSourceID))
                return null;

            foreach (BaseConnectionDataSource dataSource in OptionManager.Options.DataSourceList)
            {
                if (string.Equals(dataSource.ID.ToString(), dataSourceID, StringComparison.InvariantCultureIgnoreCase))
                {
                    return dataSource;
                }
            }

            return null;
        }
        /// <summary>
        /// Each entry is tested against its DBID and then its ID, both ignoring case. The first
        /// entry matching either one wins, in list order.
        /// </summary>
        public static BaseConnectionDataSource FindDataSourceByDBID(string dbid)
        {
            if (string.IsNullOrEmpty(dbid))
                return null;

            foreach (BaseConnectionDataSource dataSource in OptionManager.Options.DataSourceList)
            {
                if (string.Equals(dataSource.DBID, dbid, StringComparison.InvariantCultureIgnoreCase))
                {
                    return dataSource;
                }
                else if (string.Equals(dataSource.ID.ToString(), dbid, StringComparison.InvariantCultureIgnoreCase))
                {
                    return dataSource;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the input unchanged when no data source matches, so a plain ID passed in comes
        /// back as itself.
        /// </summary>
        public static string FindDataSourceIDByDBID(string dbid)
        {
            var ds = FindDataSourceByDBID(dbid);
            return ds == null ? dbid : ds.ID.ToString();
        }

        /// <summary>
        /// Returns the first matching entry. Several entries may exist for one ID, and
        /// RemovePowerShellCredentials removes only this first one.
        /// </summary>
        public static DataSourcePowerShellCredentials FindPowerShellCredentials(string dataSourceId)
        {
            return m_powerShellCredentials.Find(credentials => credentials.DataSourceId == dataSourceId);
        }

        /// <summary>
        /// Picks the first data source flagged IsDefault. With none flagged it falls back to the
        /// first in the array, and it returns null when the array is null or empty.
        /// </summary>
        public static BaseConnectionDataSource GetDefaultDataSource()
        {
            if (ArrayUtils.IsNullOrEmpty(ConnectionManager.DataSources))
                return null;

            foreach (BaseConnectionDataSource dataSource in ConnectionManager.DataSources)
            {
                if (dataSource.IsDefault)
                    return dataSource;
            }

            return ConnectionManager.DataSources[0];
        }

        /// <summary>
        /// Data sources that do not support pinging are assumed online; the check is timed under
        /// the "TestConnection" profiler label.
        /// </summary>
        public static bool IsDataSourceOnline(BaseConnectionDataSource newDataSource)
        {
            using (DebugStopwatchManager.Create("TestConnection", true, ProfilerLevel.EXCESSIVE))
            {
                if (newDataSource.SupportPingOnline && !newDataSource.PingOnline())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Raises the event first, then restarts the tick count for the new data source.
        /// </summary>
        internal static void OnDataSourceChanged(BaseConnectionDataSource sender, EventArgs e)
        {
            DataSourceChanged?.Invoke(sender, e);
            
            //Reset update ticker
            m_dataSourceUpdateFlagTicker = 0;
        }

        /// <summary>
        /// Enterprise data sources with supported security can force this on through their
        /// settings; otherwise the local option decides. An enterprise data source with the setting
        /// off still falls back to the local option.
        /// </summary>
        public static bool MergeCredentials
        {
            get
            {
                if (DataSource != null && DataSource.IsEnterpriseDataSource && DataSourceSettings.LoadCredentialsInSessions &&
                    DataSource.Security.IsSupported)
                {
                    return true;
                }

                return OptionManager.Options.LoadCredentialsInSessions;
            }
        }
        /// <summary>
        /// Runs the duplicate ID repair before the per-item fixes, so every later step sees unique
        /// IDs.
        /// </summary>
        public static void MigrateDataSources(SortableBindingList<BaseConnectionDataSource> dataSources)
        {
            if (dataSources == null || dataSources.Count == 0)
                return;

            //We fixed a bug in cloud (duplicate ID are possible) we need to fix them in RDMS
            FixDuplicatedDataSourceIDIssue(dataSources);

            foreach (var ds in dataSources)
            {
                // A named online backup with no backup type gets the type of the online backup
                // descriptor.
                if (!string.IsNullOrEmpty(ds.OnlineBackupDataSourceName) && ds.BackupConnectionType == BackupConnectionType.None)
                {
                    ds.BackupConnectionType = BackupManager.OnlineBackupDescriptor.BackupConnectionType;
                }

                //Remove password and username
                var rdmsDS = ds as RDMSConnectionDataSource;
                if (rdmsDS != null)
                {
                    // Credentials that are prompted for are not kept in stored options.
                    if (rdmsDS.PromptForPassword)
                        rdmsDS.Password = string.Empty;

                    if (rdmsDS.PromptForUserName)
                        rdmsDS.UserName = string.Empty;
                }
                else
                {
                    var rmdoDS = ds as RDMOConnectionDataSource;
                    if (rmdoDS != null)
                    {
                        if (rmdoDS.Server == "127.0.0.1")
                            rmdoDS.Server = null;

                        // For a custom private vault, an empty vault file name is filled from
                        // FileName, or with an empty string when FileName is null.
                        if (rmdoDS.PrivateVaultConnectionType == PrivateVaultConnectionType.Custom)
                        {
                            if (string.IsNullOrEmpty(rmdoDS.PrivateVaultFileName))
                                rmdoDS.PrivateVaultFileName = rmdoDS.FileName.NullToEmpty();
                        }
                    }
                    else
                    {
                        var dofDs = ds as DaldevelOnlineDriveConnectionDataSource;

                        if (dofDs != null)
                        {
                            if (dofDs.Server == "127.0.0.1")
                                dofDs.Server = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops scanning at the first repeat, then gives every data source a new GUID, not only
        /// the duplicates. For IDs A, B, A, the scan breaks on the third item and all three receive
        /// fresh IDs, so anything keyed by the old IDs no longer matches.
        /// </summary>
        private static void FixDuplicatedDataSourceIDIssue(SortableBindingList<BaseConnectionDataSource> dataSources)
        {
            List<string> ids = new List<string>();
            bool hasDuplicates = false;
            foreach (var ds in dataSources)
            {
                if (ids.Exists(id => id == ds.ID.ToString()))
                {
                    hasDuplicates = true;
                    break;
                }

                ids.Add(ds.ID.ToString());
            }

            if (hasDuplicates)
            {
                LogManager.LogInfo("DataSourceManager has duplicated ID");
                foreach (var ds in dataSources)
                {
                    ds.ID = Guid.NewGuid();
                }
            }
        }

        /// <summary>
        /// Applies the auto-update and stack trace policies only in the direction of turning them
        /// off, and saves options once, only when something changed.
        /// </summary>
        public static void ProcesDataSourceSettingsPolicies()
        {
            bool saveSetting = false;

            if (DataSourceSettings.DisableAutoUpdate && OptionManager.Options.CheckForUpdateAtStartup)
            {
                OptionManager.Options.CheckForUpdateAtStartup = false;
                OptionManager.Options.DisableAutoUpdate = true;
                saveSetting = true;
            }

            if (DataSourceSettings.DisableStackTrace && !OptionManager.Options.DisableStackTrace)
            {
                OptionManager.Options.DisableStackTrace = true;
                saveSetting = true;
            }

            if (saveSetting)
                OptionManager.SaveOptions();
        }

        public static void RemovePowerShellCredentials(string dataSourceId)
        {
            var credentials = FindPowerShellCredentials(dataSourceId);
            if (credentials == null)
                return;

            m_powerShellCredentials.Remove(credentials);
        }

        public static void RemoveSessionState(string dataSourceId)
        {
            var state = GetSessionState(dataSourceId);
            if (null == state)
                return;

            m_sessionStates.Remove(state);
        }

        /// <summary>
        /// With custom security, the user settings are serialized to XML, saved through the data
        /// source's security and written to the offline copy; otherwise options are saved.
        /// </summary>
        public static void SaveUserSettings()
        {
            if (DataSource.Security.IsSupported)
            {
                if (SecurityManager.CustomSecurity != null)
                {
                    SecurityManager.CustomSecurity.UserSettingsValue = SecurityManager.CustomSecurity.UserSettings.ToXml();
                    DataSource.Security.SaveUserSettings();
                    OfflineManager.Save(DataSource);
                    return;
                }
            }

            OptionManager.SaveOptions(true);
        }

        /// <summary>
        /// Starting at 0, calls 1 to 30 only count. Call 31 pushes the counter to 31, which is
        /// above 30, so it resets and ticks the data source if one is selected.
        /// </summary>
        public static void Tick()
        {
            m_dataSourceUpdateFlagTicker++;
            if (m_dataSourceUpdateFlagTicker > 30)
            {
                m_dataSourceUpdateFlagTicker = 0;

                DataSource?.Tick();
            }
        }

        /// <summary>
        /// Returns true without calling Upgrade when no upgrade is required, which includes having
        /// no data source selected.
        /// </summary>
        public static bool UpgradeDatabase()
        {
            if (!IsDatabaseUpgradeRequired)
                return true;

            return DataSource.Upgrade();
        }

        /// <summary>
        /// An entry matches only when its DBID equals both the settings' DBID and dbid. With
        /// existingOnly false, a missing entry is created and appended but not saved; the caller
        /// saves the option extension.
        /// </summary>
        private static IgnoredSystemMessageInfo GetIgnoredSystemMessage(DataSourceSettings dataSourceSettings, string dbid, bool existingOnly = false)
        {
            foreach (var info in OptionManager.OptionExtension.IgnoredSystemMessageList)
            {
                if (info.DBID == dataSourceSettings.DBID && info.DBID == dbid)
                    return info;
            }

            if (existingOnly)
                return null;

            var newInfo = new IgnoredSystemMessageInfo(dbid);
            OptionManager.OptionExtension.IgnoredSystemMessageList.Add(newInfo);
            return newInfo;
        }

        /// <summary>
        /// Uppercases the given ID and compares exactly, so a state is found only when its stored
        /// DataSourceId is already uppercase.
        /// </summary>
        private static DataSourceSessionState GetSessionState(string dataSourceId)
        {
            var upperId = dataSourceId.ToUpperInvariant();
            return m_sessionStates.Find(state => state.DataSourceId == upperId);
        }

        /// <summary>
        /// New settings get the default security provider and a fresh uppercase GUID as DBID.
        /// </summary>
        private static void SetDefaultValueForNewSettings(DataSourceSettings settings)
        {
            if (settings == null)
                return;

            settings.SecurityProviderName = DefaultSecurityProvider.ProviderName;
            settings.DBID = Guid.NewGuid().ToString().ToUpperInvariant();
        }

        /// <summary>
        /// Matches using the current DataSourceSettings property, not the settings object the
        /// caller received, and the removal is not saved here.
        /// </summary>
        private static void RemoveFromIgnoredSystemMessageList(string dbid)
        {
            var info = GetIgnoredSystemMessage(DataSourceSettings, dbid, true);
            if (info == null)
                return;

            OptionManager.OptionExtension.IgnoredSystemMessageList.Remove(info);
        }
    }
}
