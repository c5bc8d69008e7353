/*
 * Manages which connection data source is selected and what happens to its entries. It covers
 * switching sources, adding entries online or offline, opening one or several connections through
 * a type-specific connector, and counting the loaded entries by category. Shared static state
 * includes `_dataSource`, `_loadedEntries`, `_autoRefreshTimer` and the per-source load flags in
 * `_connectionLoadByDataSource`. Opening follows a fixed chain: clone, mode preparation, status
 * check, transform, validate, prepare, event hooks, reachability check, connect, audit log,
 * watcher registration and MRU update. Any step in that chain can stop it by returning null. The
 * auto-refresh timer is stopped whenever the source is assigned, and `InitRefreshManager` restarts
 * it with the source's interval.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Timers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>
        /// The getter lazily selects and caches the first entry of `DataSources` when nothing is
        /// selected yet. It returns null whenever that list is empty, even if a source was selected
        /// earlier. The setter only switches when the new value is non-null and differs from the
        /// current one.
        /// </summary>
        public static BaseConnectionDataSource DataSource
        {
            get
            {
                if(DataSources.Length == 0)
                {
                    return null;
                }

                if (_dataSource == null)
                {
                    _dataSource = DataSources[0];
                }

                return _dataSource;
            }
            set
            {
                // The timer is stopped on every assignment, including null or the same source,
                // which otherwise change nothing. Nothing in the setter starts it again.
                _autoRefreshTimer.Enabled = false;

                if (value != null && value != _dataSource)
                {
                    // An enterprise-only source on a non-enterprise license is rejected. The
                    // previous source stays selected, but the timer stays stopped.
                    if (value.IsEnterpriseDataSource && !RDMOLicenseChecker.IsEnterpriseEdition)
                    {
                        UIService.ShowFeatureNotSupported();
                        return;
                    }

                    try
                    {
                        if (_dataSource != null)
                        {
                            // The outgoing source is told it is being unselected and its
                            // connection cache is reset before the reference is replaced.
                            _dataSource.BeforeUnselect();
                            _dataSource.ResetConnectionCache();
                        }

                        _dataSource = value;

                        if (SecurityManager.CustomSecurity != null)
                        {
                            SecurityManager.CustomSecurity.Invalidated = true;
                        }

                        // Saving of option states is suspended while the new source's user cache
                        // and the repository cache are reset. The inner finally re-enables it even
                        // if one of the resets throws.
                        OptionManager.OptionExtension.DisableSaveStates();

                        try
                        {
                            _dataSource.UserCancelled = false;
                            _dataSource.RestUserCache();
                            RepositoryManager.ResetCache();
                        }
                        finally
                        {
                            OptionManager.OptionExtension.EnableSaveStates();
                        }
                    }
                    finally
                    {
                        // The change notification is raised whenever the switch got past the
                        // license check, including when an earlier step threw. If `BeforeUnselect`
                        // throws, the event carries the old source, because `_dataSource` was not
                        // yet replaced.
                        DataSourceManager.OnDataSourceChanged(_dataSource, EventArgs.Empty);
                    }
                }
            }
        }

        public static bool RefreshingConnections
        {
            get { return _refreshingConnections; }
            private set { _refreshingConnections = value; }
        }

        public static void AddConnection(Business.DataSources.BaseConnectionDataSource connectionDataSource, Connection connection, bool isSharedTemplate)
        {
            // In private mode, every entry that is not a shared template is redirected to the
            // private data source, overriding the source the caller passed.
            if (PrivateConnectionManager.IsCurrent)
            {
                if (!isSharedTemplate)
                {
                    connectionDataSource = PrivateConnectionManager.PrivateDataSource;
                }
            }

            // When offline and offline editing is not allowed, the call does nothing at all. When
            // allowed, the entry is stamped with creator and UTC time and flagged
            // `OfflineAction.Add` so it can be replayed later.
            if (OfflineManager.IsOffline)
            {
                if (OfflineManager.AllowOfflineEdit)
                {
                    connection.CreatedBy = SecurityManager.CurrentWindowsUserName;
                    connection.CreationDateTime = DateTime.UtcNow;
                    connection.OfflineAction = OfflineAction.Add;

                    // Private non-template entries go straight to the data-source change handler.
                    // All other offline adds are stored through `OfflineManager` and added to the
                    // loaded list.
                    if (PrivateConnectionManager.IsCurrent && !isSharedTemplate)
                    {
                        DoDataSource_Changed(connection, null, connectionDataSource);
                    }
                    else
                    {
                        OfflineManager.AddOrUpdate(connection, connectionDataSource);

                        _loadedEntries.AddConnection(connection);
                    }

                    UIService.LoadAllConnectionView(true);
                }
            }
            else
            {
                // The online path returns silently when the manager is not ready. An expired
                // subscription shows a message and also adds nothing.
                if (!IsReady)
                {
                    return;
                }

                if (OfflineManager.IsOffline)
                {
                    return;
                }

                if (DataSource.IsExpired)
                {
                    UIService.ShowExpiredSubscriptionMessage();
                    return;
                }

                // An already loaded entry with the same ID is removed and disposed first, so
                // adding an existing ID replaces the entry instead of duplicating it.
                Connection alreadyExistConnection = FindConnection(connection.ID);
                if (alreadyExistConnection != null)
                {
                    _loadedEntries.RemoveConnection(alreadyExistConnection);
                    alreadyExistConnection.Dispose();
                }

                connection.SharedTemplate = isSharedTemplate;
                connection.CreatedBy = SecurityManager.CurrentWindowsUserName;
                connection.CreationDateTime = DateTime.UtcNow;

                // For a top-level entry outside private mode, non-templates join the loaded list
                // and every entry is merged into the offline cache. In private mode only
                // non-templates reach `PrivateConnectionManager`, so a shared template reaches
                // neither. A child entry is attached to its parent instead.
                if (!connection.IsChild)
                {
                    if (!PrivateConnectionManager.IsCurrent)
                    {
                        if (!isSharedTemplate)
                        {
                            _loadedEntries.AddConnection(connection);
                        }

                        OfflineManager.Merge(connection, null);
                    }
                    else if (!isSharedTemplate)
                    {
                        PrivateConnectionManager.AddConnection(connection);
                    }
                }
                else
                {
                    connection.Parent.AddChild(connection);
                }
                // Both change handlers run for every online add that passed the early checks,
                // whatever branch above was taken.
                DoDataSource_Changed(connection, null, connectionDataSource);
                var result = DoDataProvider_Changed(connection, connection.EmbeddedDataInfo, connectionDataSource);
            }
        }

        /// <summary>
        /// Returns null when either argument is null or when any later step stops the open. After
        /// this line, every change is made to the object returned by `Clone` rather than to the
        /// caller's reference.
        /// </summary>
        public static ConnectionResult OpenConnection(Connection connection, OpenConnectionParameter parameter, IForm undockedWindow = null)
        {
            if (connection == null || parameter == null)
            {
                return null;
            }

            connection = connection.Clone(true, true);

            // Mode preparation may clear stored credentials and ask for a login. A cancelled
            // login, or a macro mode the entry cannot run, stops here.
            if ( !ProcessBeforeConnectionMode(connection, parameter.Mode) ) return null;

            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
            {
                return null;
            }

            // The main-form filter is cleared only if the form exists, the option is on and the
            // filter is not blank. The entry is then reselected when auto-focus is enabled.
            if (UIService.FrmMain != null)
            {
                if (OptionManager.Options.ClearFilterOnOpenConnection)
                {
                    if (string.IsNullOrWhiteSpace(UIService.FrmMain.Filter) == false)
                    {
                        UIService.FrmMain.Filter = string.Empty;
                        UIService.FrmMain.ApplyFilter();

                        if (OptionManager.Options.AutoFocusTabOnItemSelect)
                        {
                            UIService.FrmMain.SelectConnections(new[] {connection});
                        }
                    }
                }
            }
            

            // These four entry types are handed to `ExecuteEntry` and never produce a
            // `ConnectionResult`.
            if (connection.ConnectionType == ConnectionType.PasswordProtectedZip || connection.ConnectionType == ConnectionType.Odata || connection.ConnectionType == ConnectionType.Zoho || connection.ConnectionType == ConnectionType.Teampass)
            {
                UIService.ExecuteEntry(connection, parameter.Mode);
                return null;
            }
            // The transform may return a different instance, so the descriptor is looked up on the
            // transformed entry's type and subtype. A missing descriptor ends the open.
            connection = TransformBeforeConnect(connection);
            var connectionParameterProvider = ConnectionTypeManager.GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (connectionParameterProvider == null) return null;
            if (!ValidateBeforeConnect(connection))
            {
                return null;
            }
            // `Prepare` gets flags derived from the entry's `AlternalteHostVPNBefore` setting and
            // from whether the mode is a with-credentials mode. A null result means preparation
            // was abandoned.
            connection = Prepare(connection, true, !connection.AlternalteHostVPNBefore, true, false, !IsOpenWithCredentialsMode(parameter.Mode), CredentialResolveMode.Standard);

            if (connection == null)
            {
                return null;
            }

            // A non-null message means the entry is to be opened on Android. An informational
            // message is shown and no connector is created.
            var openOnAndroidMessage = GetIsOpenOnAndroidMessage(connection);
            bool openOnAndroid = openOnAndroidMessage != null;
            if (openOnAndroid)
            {
                UIService.ShowMessage(
                    string.Format(MsgResources.XAreIsSupportedOnAndroidAtThisTimeY, UIResources.lblJump, string.Empty));
                return null;
            }


            var connector = connectionParameterProvider.CreateConnector(connection, parameter.Mode);

            if (connector == null && !openOnAndroid)
            {
                return null;
            }

            // Handlers of the init event can veto the open by returning false.
            if (EventManager.ExecuteOnConnectionInit(connection) == false)
            {
                return null;
            }

            string prompt = null;
            bool sessionClosed;
            if (!openOnAndroid)
            {
                // The returned prompt text is later stored in the opened-session log entry.
                // `sessionClosed` set to true aborts the open.
                prompt = GetMessageOpenSession(connection, out sessionClosed);
                if (sessionClosed)
                {
                    return null;
                }
            }

            VpnResult vpnResult = null;            
            // The session is registered before the before-connect event, so it stays registered
            // even if that event vetoes the open.
            RegisterSessionEvent(connection);

            if (EventManager.ExecuteOnBeforeConnect(connection) == false)
            {
                return null;
            }

            // Reachability is tested only when `PingManager` says it can test this entry. An
            // unreachable host shows an error and always aborts, whatever the user answers.
            if ( PingManager.CanCheckIsOnline(connection) )
            {
                if (!PingManager.IsOnline(connection))
                {
                    bool connect = UIService.ShowErrorMessage(MsgResources.HostNotRespondingCannotResolvedVerifySettingsAvailability, false);
                    return null;
                }

            }

            // The open mode is applied to the connector before `Connect`, which receives the same
            // mode and the optional undocked window.
            connector.ApplyOpenConnectionMode(connection, parameter.Mode);
            var connectionResult = connector.Connect(connection, parameter.Mode, undockedWindow);

            if (connectionResult != null)
            {
                // The audit message gets an extra quick-connect suffix when the entry was opened
                // through quick connect.
                var connectionOpenedInfoMessage = BusinessResources.ConnectionDefaultMessage_OpenSession;
                if (connection.IsQuickConnect)
                {
                    connectionOpenedInfoMessage += BusinessResources.ConnectionDefaultMessage_OpenSessionQuickConnect;
                }

                // `SupportClose` is true only when the entry is not excluded, the result is still
                // open, and the type reports a close-audit mode other than None.
                LogConnectionOpenedInfo connectionOpenedInfo = new LogConnectionOpenedInfo(connection, DataSourceManager.DataSourceID, connection.RepositoryID, connectionOpenedInfoMessage, connection.HostUserName, connectionResult.ID)
                {
                    Prompt = prompt,
                    OpenConnectionMode = parameter.Mode,
                    SupportClose = GetConnectionLogCloseMode(connection, connectionResult) != ConnectionLogCloseMode.None
                };

                // `&&` binds tighter than `||`, so this reads (`OpenEmbedded` and mode is not
                // `OpenInWindow`) or mode is `OpenEmbedded`. For example, an embedded entry opened
                // with `OpenInWindow` is not logged as embedded.
                if (connection.OpenEmbedded && parameter.Mode != OpenConnectionMode.OpenInWindow || parameter.Mode == OpenConnectionMode.OpenEmbedded)
                {
                    connectionOpenedInfo.IsEmbedded = true;
                }


                LogManager.LogConnectionOpened(connectionOpenedInfo, false);
                // Only results with a process or a custom result are tracked as opened
                // connections. They are wrapped in a `ConnectionWatcher`.
                if (connectionResult.Process != null || connectionResult is CustomConnectionResult)
                {
                    if (connection.VPN.CloseMode == VPNCloseMode.Manual || connection.VPN.Application == VPNApplication.PulseSecure)
                    {
                        vpnResult = null;
                    }
                    OpenedConnectionManager.AddOpenedConnection(new ConnectionWatcher(connectionResult, vpnResult));
                }

            }
            // The MRU list and the after-connect event are updated even when the connector
            // returned no result.
            Kernel.MRUService.AddMRU(connection.ID);

            EventManager.ExecuteOnAfterConnect(connection);

            if (connectionResult != null)
                connectionResult.AfterConnect();

            return connectionResult;
        }

        /// <summary>
        /// Opens the entries one at a time in array order and returns only the last result; earlier
        /// results are discarded. A null or empty array returns null.
        /// </summary>
        public static ConnectionResult OpenConnections(Connection[] connectionList, OpenConnectionMode openConnectionMode)
        {
            if (ArrayUtils.IsNullOrEmpty(connectionList))
            {
                return null;
            }

            ConnectionResult result = null;
            foreach (var connection in connectionList)
            {
                result = OpenConnection(connection, openConnectionMode);
            }

            return result;
        }

        /// <summary>
        /// A source with no recorded flag is first stored as true, so a source never seen before
        /// reads as loaded. `setRefreshingConnections` writes to the same map.
        /// </summary>
        private static bool isConnectionLoad(BaseConnectionDataSource dataSource)
        {
            if (!_connectionLoadByDataSource.ContainsKey(dataSource))
            {
                _connectionLoadByDataSource.AddOrUpdate(dataSource, true);
            }

            return _connectionLoadByDataSource[dataSource];
        }

        /// <summary>
        /// `OpenWithAlternateHost` only switches the alternate host mode. `ExecuteMacro` depends on
        /// macro support, and unlisted modes pass unchanged. The three with-credentials modes fall
        /// through to the credential reset below.
        /// </summary>
        private static bool ProcessBeforeConnectionMode(Connection connection, OpenConnectionMode mode)
        {
            switch (mode)
            {
                case OpenConnectionMode.OpenWithAlternateHost:
                    connection.AlternateHostMode = AlternateHostMode.AlternateHost;
                    return true;

                case OpenConnectionMode.OpenWithCredentials:
                case OpenConnectionMode.OpenExternalWithCredentials:
                case OpenConnectionMode.OpenEmbeddedWithCredentials:
                    break;

                case OpenConnectionMode.ExecuteMacro:
                    return ConnectionTypeManager.IsMacroSupported(connection);

                default:
                    return true;
            }

            // Stored credentials and credential links are cleared, so only what is entered or
            // prompted for this open is used.
            connection.HostDomain = string.Empty;
            connection.HostPassword = string.Empty;
            connection.HostUserName = string.Empty;
            connection.CredentialConnectionID = string.Empty;
            connection.PersonalConnectionID = string.Empty;
            connection.PromptCredentials = true;

            // The login dialog is shown unless this is a configured RDP entry with the
            // host-handled prompt option on. In that case `PromptCredentials` stays true and the
            // host prompts instead. The dialog is prefilled with the RDP user name and domain, and
            // cancelling aborts the open.
            if (connection.ConnectionType != ConnectionType.RDPConfigured || !OptionManager.Options.RDPOpenPromptCredentialHandleByHost)
            {
                connection.PromptCredentials = false;

                var loginResult = UIService.ShowUserLogin(connection.RDP.UserName, connection.RDP.Domain, string.Empty);
                if (loginResult.Cancel)
                {
                    return false;
                }

                connection.HostUserName = loginResult.UserName;
                connection.HostDomain = loginResult.Domain;
                connection.HostPassword = loginResult.Password;
            }

            return true;
        }

        #region Session events
        /// <summary>
        /// Stores a weak reference to the given connection so we don't keep a reference to it after it is removed
        /// </summary>
        private static void RegisterSessionEvent(Dictionary<string, WeakReference> dictionary, string guid, Connection connection)
        {
            // A null dictionary is ignored. Under the lock, an existing key is replaced, so the
            // most recently registered connection for a GUID wins.
            if (dictionary == null)
            {
                return;
            }

            lock (dictionary)
            {
                if (dictionary.ContainsKey(guid))
                {
                    dictionary.Remove(guid);
                }

                dictionary.Add(guid, new WeakReference(connection));
            }
        }
        #endregion

        #region Private Static Methods

        /// <summary>
        /// All counters are reset, then recomputed from the loaded entries. Children of every
        /// entry, private folders included, add to `SubConnectionCount`. `ItemCount` skips shared
        /// templates. Each other entry lands in at most one category, the first check that matches,
        /// so an entry that is both a group and a session counts only as a group. An exception is
        /// logged and leaves the counters partly filled.
        /// </summary>
        private static void RefreshSessionNumber()
        {
            SessionCount = 0;
            GroupCount = 0;
            CredentialCount = 0;
            DataEntryCount = 0;
            DocumentCount = 0;
            ContactCount = 0;
            SessionScriptToolCount = 0;
            SubConnectionCount = 0;
            ItemCount = 0;
            try
            {
                foreach (Connection connection in _loadedEntries.GetConnections())
                {
                    if (connection == null)
                    {
                        continue;
                    }
                    SubConnectionCount += connection.Children.Length;                    

                    // do not take private folder
                    if (connection.ConnectionType != ConnectionType.PrivateFolder)
                    {
                        if (connection.SharedTemplate == false)
                        {
                            ItemCount++;
                        }

                        if (ConnectionDefinitionManager.IsGroupType(connection, true))
                        {
                            GroupCount++;
                        }
                        else if (ConnectionDefinitionManager.IsCredentialType(connection, true))
                        {
                            CredentialCount++;
                        }
                        else if (ConnectionDefinitionManager.IsDataEntryType(connection, true))
                        {
                            DataEntryCount++;
                        }
                        else if (ConnectionDefinitionManager.IsSessionType(connection, true))
                        {
                            SessionCount++;
                        }
                        else if (ConnectionDefinitionManager.IsSessionScriptToolType(connection, true))
                        {
                            SessionScriptToolCount++;
                        }
                        else if (ConnectionDefinitionManager.IsDocumentType(connection, true))
                        {
                            DocumentCount++;
                        }
                        else if (ConnectionDefinitionManager.IsContactType(connection, true))
                        {
                            ContactCount++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }
        #endregion

        #region List Chached Connection

        /// <summary>
        /// `DefaultSort` is used when set, otherwise `SortConnection`. Counters are recomputed
        /// after sorting. If the comparer throws, the error is logged and the counters are not
        /// refreshed.
        /// </summary>
        private static void SortList(List<Connection> connectionList)
        {
            var sortFunction = DefaultSort;
            if (sortFunction == null)
            {
                sortFunction = SortConnection;
            }

            try
            {
                connectionList.Sort(sortFunction);
                RefreshSessionNumber();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Helper to set refresh timer
        /// </summary>
        private static void InitRefreshManager()
        {
            // The source's interval is read as seconds and raised to at least 30. For example, 10
            // becomes 30, and the timer is set to 30000 ms. The timer is changed through
            // `ThreadManager.Invoke`.
            if (!DataSource.IsAutoRefreshSupported)
            {
                return;
            }

            int interval = DataSource.AutoRefreshInterval;

            // Minimal interval is 30 seconds
            if (interval < 30)
            {
                interval = 30;
            }

            ThreadManager.Invoke(() =>
            {
                _autoRefreshTimer.Interval = _autoRefreshTimer.Interval = (interval * 1000);
                _autoRefreshTimer.Enabled = true;
            }, false);
        }
        /// <summary>
        /// Returns None for null arguments, for entries excluded from opened sessions, and for
        /// results already closed. Otherwise the connection type decides which close action is
        /// audited.
        /// </summary>
        private static ConnectionLogCloseMode GetConnectionLogCloseMode(Connection connection, ConnectionResult result)
        {
            if (connection == null || result == null || connection.ExludeFromOpenedSession)
            {
                return ConnectionLogCloseMode.None;
            }
             
            if (result.IsClosed == false)
            {
                return ConnectionTypeManager.GetModeSendCloseActionLogAudit(connection.ConnectionType, connection.ConnectionSubType);
            }

            return ConnectionLogCloseMode.None;
        }

        /// <summary>
        /// A null list is ignored, and changes are only saved while the manager is ready. If the
        /// user cancels, connections are refreshed, the manager is marked not ready and the loaded
        /// data-source ID is cleared.
        /// </summary>
        private static void DoOfflineChanges(List<OfflineChange> conflictChanges)
        {
            if (conflictChanges == null)
            {
                return;
            }

            if (IsReady)
            {
                try
                {
                    OfflineManager.SaveOfflineChangesToOffline(conflictChanges, true);
                }
                catch (UserCancelConnectionException)
                {
                    RefreshConnection(true);
                    IsReady = false;
                    
                    _loadedDataSourceID = null;
                }
            }
        }

        /// <summary>
        /// Falls back to the unchanged entry when its type has no descriptor. Otherwise the
        /// descriptor may return a transformed instance.
        /// </summary>
        private static Connection TransformBeforeConnect(Connection connection)
        {
            var connectionType = Managers.ConnectionTypeManager.GetConnectionTypeDescriptor(connection.ConnectionType, connection.ConnectionSubType);
            if (connectionType == null)
            {
                return connection;
            }
            return connectionType.TransformBeforeConnect(connection);
        }

        #endregion

        #region Check Validation

        private static bool CheckValidity()
        {
            return true;
        }

        #endregion Check Validation

        /// <summary>
        /// Returns false for sources that are not RDMO sources. With a non-enterprise license,
        /// `BaseBusiness` and `Internal` subscriptions get a feature message and also return false.
        /// Every other RDMO case returns true.
        /// </summary>
        private static bool ManageRDMOAENotEnterpriseEdition(BaseConnectionDataSource dataSource)
        {
            var rdmoDataProvider = dataSource as RDMOConnectionDataSource;
            if (rdmoDataProvider == null)
            {
                return false;
            }

            if (!RDMOLicenseChecker.IsEnterpriseEdition)
            {
                if (rdmoDataProvider.SubscriptionType == RDMOSubscriptionType.BaseBusiness
                    || rdmoDataProvider.SubscriptionType == RDMOSubscriptionType.Internal)
                {
                    bool yes = UIService.ShowFeatureNotSupported(
                        string.Format(
                            MsgResources.EnterpriseAndProRDMODatabasesAreOnlySupportedInTheXEdition,
                            RDMOLicenseChecker.SaEditionVersionCorrespondence)
                    );

                    return false;
                }
            }

            return true;
        }

        #region Auto refresh event

        /// <summary>
        /// A locked source skips the tick and leaves the timer as it was. During the check the
        /// timer is stopped. If a refresh is started it stays stopped, since nothing here restarts
        /// it. When no refresh was needed, or after an error that is logged silently, it is
        /// re-enabled.
        /// </summary>
        private static void refreshOnFocusTimer_Tick(object sender, EventArgs e)
        {
            if (DataSource.IsLocked)
                return;

            bool doSetEnabled = false;
            _autoRefreshTimer.Enabled = false;
            try
            {
                if (DataSource != null && DataSource.NeedsAutoRefresh)
                {
                    doSetEnabled = true;
                    UIService.RefreshView(false);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
            finally
            {
                if (!doSetEnabled)
                {
                    _autoRefreshTimer.Enabled = true;
                }
            }
        }
        #endregion

        #region update dataSource connection cache

        /// <summary>
        /// Records the flag per source in the same map that `isConnectionLoad` reads and defaults.
        /// </summary>
        private static void setRefreshingConnections(BaseConnectionDataSource dataSource, bool newValue)
        {
            _connectionLoadByDataSource.AddOrUpdate(dataSource, newValue);
        }

        /// <summary>
        /// With no data-source settings, connecting is allowed. Otherwise the running application
        /// type may be refused by the matching Android access flag, with a warning. After that,
        /// policies and the system message are processed.
        /// </summary>
        private static bool CheckDataSourceAllowedToConnect(BaseConnectionDataSource datasource)
        {
            if (DataSourceSettings == null)
            {
                return true;
            }

            if (Kernel.ApplicationService.IsRemoteDesktopManager)
            {
                if (DataSourceSettings.AllowAccessAndroidRDM == false)
                {
                    UIService.ShowWarningMessage(MsgResources.ConnectionRefusedTheDataSourceRefusesConnectionsFromTheAndroidRDMClient, false);
                    return false;
                }
            }

            if (Kernel.ApplicationService.IsVault)
            {
                if (DataSourceSettings.AllowAccessAndroidPVM == false)
                {
                    UIService.ShowWarningMessage(MsgResources.ConnectionRefusedTheDataSourceRefusesConnectionsFromTheAndroidPVMClient, false);
                    return false;
                }
            }

            DataSourceManager.ProcesDataSourceSettingsPolicies();

            DataSourceManager.ProcessDataSourceSystemMessage(DataSourceSettings, datasource);

            // The policy serial is adopted only if it has an expiration date that is later than
            // the current serial's, or the current serial has none. For example, a current serial
            // expiring before the policy serial is replaced and the license is refreshed. A policy
            // serial without an expiration date is ignored.
            if (!string.IsNullOrEmpty(DataSourceSettings.Serial))
            {
                DateTime? currentSerialExpirationDate = RDMOLicenseChecker.GetSerialExpirationDate(OptionManager.Options.RegistrationSerial, true);
                DateTime? policySerialExpirationDate = RDMOLicenseChecker.GetSerialExpirationDate(DataSourceSettings.Serial, false);

                if (policySerialExpirationDate != null)
                {
                    if (currentSerialExpirationDate == null || currentSerialExpirationDate < policySerialExpirationDate)
                    {
                        OptionManager.Options.RegistrationSerial = DataSourceSettings.Serial;
                        RDMOLicenseChecker.RefreshLicense(true);
                    }
                }
            }

            return true;
        }

        #endregion

        #region Version Control

        /// <summary>
        /// A maximum version that `VersionUtils` rejects imposes no limit.
        /// </summary>
        private static bool IsValidVersion(string maximalMacVersion, string maximalMacURL)
        {
            if (!VersionUtils.IsValid(maximalMacVersion))
            {
                return true;
            }

            if (!string.IsNullOrEmpty(maximalMacVersion))
            {
                // `System.Version` comparison is component-wise, so assembly 2.5.1 exceeds a
                // maximum of 2.5 and triggers the warning. The custom message from the settings
                // replaces the default one when present.
                if (new Version(Kernel.SystemService.AssemblyVersion) > new Version(maximalMacVersion))
                {
                    //Show  warning messsage
                    if (string.IsNullOrEmpty(_dataSourceSettings.MaximalMacVersionMessage))
                    {
                        UIService.ShowWarningMessage(
                            string.Format(MsgResources.DataSourceMaximalVersionCheckFailed, maximalMacVersion, DataSource.Name),
                            false);
                    }
                    else
                    {
                        UIService.ShowWarningMessage(_dataSourceSettings.MaximalMacVersionMessage, false);
                    }

                    // Open URL to download proper or old version
                    if (string.IsNullOrEmpty(maximalMacURL) == false)
                    {
                        // Failures to open the download URL are swallowed so the version check
                        // still completes.
                        try
                        {
                            Process.Start(maximalMacURL);
                        }
                        catch { }
                    }

                    // Administrators are warned but may continue; other users are blocked by the
                    // false result.
                    if (!SecurityManager.IsAdministrator)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
