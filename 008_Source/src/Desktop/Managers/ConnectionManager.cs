/*
 * Loads a connection data source into the manager's shared static state and decides whether the
 * connection tree must be rebuilt. LoadConnections is the entry point: it compares the requested
 * source with the recorded _loadedDataSourceID and _loadedRepositoryID, clears caches when they
 * differ, and calls LoadDataSource. LoadDataSource runs the connect, validation, security and
 * access checks in order, and sets IsReady only after they pass or after loading from the offline
 * file. When IsReady is set, the finally block of LoadConnections records the loaded IDs and
 * filters and reloads the entries. CheckDataSource and CheckMaximalVersion are guards that stop a
 * connection by throwing or returning false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        #region Methods

        /// <summary>
        /// Returns false only when the running assembly is newer than maximalVersion and the user
        /// is not an administrator; administrators get the same warning and link but may continue.
        /// </summary>
        private static bool CheckMaximalVersion(string maximalVersion, string maximalVersionLink)
        {
            // An unparsable version string disables the check entirely rather than blocking the
            // connection.
            if (!VersionUtils.IsValid(maximalVersion))
            {
                return true;
            }

            if (!string.IsNullOrEmpty(maximalVersion))
            {
                if (new Version(SystemService.AssemblyVersion) > new Version(maximalVersion))
                {
                    // A custom message from the data source settings replaces the generic resource
                    // text, which is formatted with the version and the data source name.
                    if (string.IsNullOrEmpty(_dataSourceSettings.MaximalMacVersionMessage))
                    {
                        UIService.ShowWarningMessage(string.Format(MsgResources.DataSourceMaximalVersionCheckFailed, maximalVersion, DataSource.Name), false);
                    }
                    else
                    {
                        UIService.ShowWarningMessage(_dataSourceSettings.MaximalMacVersionMessage, false);
                    }

                    Uri linkUri;
                    // Only absolute http or https URIs are opened, so a file path or other scheme
                    // in the link is never passed to Process.Start.
                    if (!string.IsNullOrEmpty(maximalVersionLink)
                        && Uri.TryCreate(maximalVersionLink, UriKind.Absolute, out linkUri)
                        && (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps))
                    {
                        // Failing to launch the browser is ignored because the warning has already
                        // been shown and the version decision does not depend on it.
                        try
                        {
                            Process.Start(linkUri.AbsoluteUri);
                        }
                        catch
                        {
                        }
                    }

                    if (!SecurityManager.IsAdministrator)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Each path that cannot continue online ends by throwing UserCancelConnectionException, so
        /// callers must treat that exception as a normal abort rather than an error; a null source
        /// skips all checks.
        /// </summary>
        private static void CheckDataSource(BaseConnectionDataSource expectedDataSource)
        {
            if (expectedDataSource == null)
            {
                return;
            }

            if (!DataSourceManager.IsDataSourceOnline(expectedDataSource))
            {
                if (OfflineManager.OfflineModeAvailable(expectedDataSource))
                {
                    // AutoGoOffline skips the question; otherwise the user must answer Yes before
                    // offline mode is entered.
                    if (expectedDataSource.AutoGoOffline || UIService.ShowYesNoQuestionMessage(MsgResources.TheDataSourceIsOfflineDoYouWantToConnectInOfflineMode) == DialogResult.Yes)
                    {
                        expectedDataSource.HasVerifiedPromptForOfflineMode = true;
                        OfflineManager.GoOffline(expectedDataSource, true);
                        // IsReady is set only if switching actually succeeded, yet the exception
                        // is still thrown so the online connection attempt stops either way.
                        if (OfflineManager.IsOffline)
                        {
                            IsReady = true;
                        }

                        throw new UserCancelConnectionException();
                    }
                }

                // Reached when offline mode is unavailable or the user declined it.
                UIService.ShowErrorMessage(MsgResources.TheDataSourceIsOffline, false);
                throw new UserCancelConnectionException();
            }

            // A pending token request also cancels the connection, even though the source is
            // online.
            if (IsTokenNeeded(expectedDataSource))
            {
                throw new UserCancelConnectionException();
            }
        }

        /// <summary>
        /// Both the data source ID and the repository ID must match; the same source with a
        /// different repository counts as a different load.
        /// </summary>
        private static bool IsSameDataSource(BaseConnectionDataSource inputSource)
        {
            if (inputSource == null)
            {
                return false;
            }

            // An empty recorded ID means nothing has been loaded yet, so any source is treated as
            // new.
            if (string.IsNullOrEmpty(_loadedDataSourceID))
            {
                return false;
            }
            if (!string.Equals(_loadedDataSourceID, inputSource.ID.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (!string.Equals(_loadedRepositoryID, inputSource.RepositoryID, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clearing both IDs makes the next IsSameDataSource call return false, which forces
        /// LoadConnections to do a full refresh.
        /// </summary>
        public static void ClearLoadedDataSource()
        {
            _loadedDataSourceID = String.Empty;
            _loadedRepositoryID = String.Empty;
        }

        /// <summary>
        ///     load the connections of the database and populate the ROOT connection
        /// </summary>
        public static bool LoadConnections(BaseConnectionDataSource dataSource)
        {
            // Returns true when the caller should reload the connection tree, either because the
            // source changed, overrides were applied, or offline changes exist.
            using (DebugStopwatchManager.Create($"{nameof(LoadConnections)} datasource = {dataSource} type {dataSource.TypeName} assembly {GetAssemblyVersion()}", true, ProfilerLevel.Normal))
            {
                try
                {
                    // Automatic refresh is switched off so a timer-driven refresh cannot run while
                    // the entries are being replaced.
                    _autoRefreshTimer.Enabled = false;

                    System.Collections.Generic.List<OfflineChange> offLineData = null;
                    bool needRefreshConnectionList = false;

                    try
                    {
                        needRefreshConnectionList = !IsSameDataSource(dataSource);

                        // A different source invalidates the security provider and cached settings
                        // belonging to the previous one.
                        if (needRefreshConnectionList)
                        {
                            SecurityProviderManager.Clear();
                            DataSourceManager.DataSource.ClearSecurityProvider();
                            _dataSourceSettings = null;
                        }

                        // Returning here still runs the finally block, which does its post-load
                        // work only if IsReady is already true.
                        if (IsTokenNeeded(dataSource))
                        {
                            return needRefreshConnectionList;
                        }

                        if (OfflineManager.IsOffline)
                        {
                            // While offline, the tree is rebuilt from scratch only when the source
                            // really changed or no entries are loaded; otherwise nothing needs
                            // reloading and false is returned.
                            if ((!SameDataSource(dataSource) && needRefreshConnectionList) || (_loadedEntries == null || _loadedEntries.Count == 0))
                            {
                                ClearOldDataSource(true);
                                ClearLoadedDataSource();
                                return NormalLoadingOfTheConnectionTree(dataSource, true);
                            }

                            return false;
                        }

                        cleanUpOldCacheFile();

                        // Old entries, shared templates and the root connection are dropped when
                        // the source changed, when the source cannot do incremental caching, or
                        // when its version equals MinVersion.
                        if (needRefreshConnectionList || (!dataSource.SupportIntelligentCaching || dataSource.VersionEqual(BaseConnectionDataSource.MinVersion)))
                        {
                            ClearOldDataSource(true);
                            TemplateManager.SharedTemplates.Clear();
                            RootConnectionManager.Clear();
                        }

                        var canReloadConnectionTree = true;
                        var offLineDataChanged = false;

                        // Enterprise sources load only when registration allows it; otherwise the
                        // old data is cleared and no new source is loaded.
                        if (!dataSource.IsEnterpriseDataSource || RegistrationInfo.CanLoadEnterpriseDataSource)
                        {
                            var isCloudDataSource = IsCloudDataSource(dataSource);

                            // Cloud and local file sources, an empty entry list, or a changed
                            // session all force the provider to be queried again.
                            var mustCheckProvider = isCloudDataSource || IsLocalFileDataSource(dataSource) || _loadedEntries.Count == 0 || HasSessionChanged(dataSource);

                            LogManager.LogDebug($"Refresh connection session null {needRefreshConnectionList}, cloud {isCloudDataSource == true}, mustCheckProvider {mustCheckProvider}", DebugLevel.Information, false);

                            if (needRefreshConnectionList || mustCheckProvider)
                            {
                                // Offline changes are collected before loading so the finally
                                // block can reapply them to the fresh entries.
                                offLineData = GetOfflineData(dataSource);

                                offLineDataChanged = !ArrayUtils.IsNullOrEmpty(offLineData);

                                // Switching to a different advanced cloud source resets the user
                                // security context, offline state and old entries so nothing from
                                // the previous source leaks into the new one.
                                if (SameDataSource(dataSource) == false && isCloudDataSource)
                                {
                                    if (dataSource.IsAdvancedDataSource)
                                    {
                                        SecurityManager.ResetUserSecurityContextAndCaches();
                                        OfflineManager.Reset(dataSource);
                                        ClearOldDataSource(true);
                                    }
                                }

                                if (!dataSource.OtherActivitiesPreventsLoading())
                                {
                                    return false;
                                }

                                // Nothing was reloaded, so unless overrides change below the tree
                                // is left as it is.
                                LoadDataSource(dataSource, true);
                            }
                            else
                            {
                                canReloadConnectionTree = false;
                            }

                            if (RefreshConnectionOverrides(dataSource))
                            {
                                canReloadConnectionTree = true;
                            }
                        }
                        else
                        {
                            ClearOldDataSource(true);
                        }

                        return canReloadConnectionTree || offLineDataChanged;
                    }
                    catch (Exception ex)
                    {
                        // HandleLoadError decides whether the exception is absorbed; if it returns
                        // false the original exception is rethrown unchanged.
                        if (!DataSourceManager.DataSource.HandleLoadError(ex))
                        {
                            throw;
                        }

                        return needRefreshConnectionList || !IsReady || OfflineManager.IsOffline;
                    }
                    finally
                    {
                        // Post-load work runs after both success and handled failures, but only
                        // when LoadDataSource or the offline switch left IsReady true.
                        if (IsReady)
                        {
                            _loadedDataSourceID = dataSource.ID.ToString();
                            // The repository ID is stored lowercased; IsSameDataSource compares
                            // case-insensitively anyway.
                            _loadedRepositoryID = dataSource.RepositoryID.ToLowerInvariant();

                            //repositories can be different
                            RepositoryManager.InvokeRepositoryChanged(null);

                            if (_loadedEntries != null)
                            {
                                // Entries are passed through cached recordings, security role
                                // filtering and repository permission filtering before being
                                // reloaded, so only visible connections remain.
                                var connections = AttachCachedRecordings(_loadedEntries.GetConnections(), OfflineManager.IsOffline);
                                connections = SecurityRoleManager.FilterSecurity(connections);
                                connections = FilterByRepositoryPermission(connections);
                                // The old entries are cleared without a full reset just before
                                // reloading the filtered list; an empty filtered list leaves the
                                // entries cleared.
                                ClearOldDataSource(false);

                                if (!ArrayUtils.IsNullOrEmpty(connections))
                                {
                                    _loadedEntries.Load(connections);
                                }
                            }

                            // Offline changes are applied after filtering so they act on the
                            // entries that are actually loaded.
                            ApplyOfflineChangesToDataSourceEntries(offLineData);
                            FavoriteManager.LoadFolders(dataSource);
                            RefreshTemplateCache();
                            //refresh access to update favorites
                            SecurityManager.ApplyDataSourceSettings();
                            UpdateDataSourceStatus(dataSource, false);

                            NotificationManager.Refresh();

                            // IsReady is checked again because the steps above may have changed
                            // it; startup tasks run only when the source is still ready.
                            if (IsReady)
                            {
                                OfflineManager.ProcessOfflineData();
                                RunStartupTasks();
                            }
                        }
                    }
                }
                finally
                {
                    // The going-online flag is reset on every exit path, including early returns
                    // and rethrown exceptions.
                    dataSource.IsGoingOnline = false;
                }
            }
        }

        /// <summary>
        /// A true result tells LoadConnections to rebuild the tree even when the connections
        /// themselves were not reloaded.
        /// </summary>
        private static bool RefreshConnectionOverrides(BaseConnectionDataSource dataSource)
        {
            if (!HasConnectionOverrides(dataSource))
            {
                return false;
            }

            using (DebugStopwatchManager.Create(StringDecryptor.Get(13219), true, ProfilerLevel.Normal))
            {
                // The override cache is replaced first, then each loaded connection gets its
                // override applied.
                ConnectionOverrideCache.Overrides = dataSource.Security.GetConnectionOverrides();
                _loadedEntries.Connections.ForEach(ApplyConnectionOverride);
                return true;
            }
        }

        /// <summary>
        /// Steps run in a fixed order (connect, validate, two-factor, trial, SQLite check,
        /// initialize, upgrade, security, provider, user access, repository access, load) and any
        /// failing step returns with IsReady false.
        /// </summary>
        private static void LoadDataSource(BaseConnectionDataSource dataSource, bool loadConnections)
        {
            using (DebugStopwatchManager.Create(StringDecryptor.Get(13274), true, ProfilerLevel.Normal))
            {
                // Resetting IsReady first means any early return below leaves the source not
                // ready, which makes LoadConnections skip its post-load work.
                IsReady = false;

                if (!CanLoadDataSource())
                {
                    return;
                }

                // With loadConnections true the source is connected and validated; with false only
                // the settings are loaded if missing and policies are applied.
                if (loadConnections)
                {
                    // offline, the settings and entries come from the offline file
                    if (OfflineManager.IsOffline)
                    {
                        SetDataSourceConfigToOfflineFile(dataSource);
                        LoadConnectionTree(dataSource, OfflineManager.PreloadConnections(dataSource).ToArray());
                        IsReady = true;
                        return;
                    }

                    using (DebugStopwatchManager.Create(StringDecryptor.Get(13333), true, ProfilerLevel.Normal))
                    {
                        ConnectDataSource(dataSource);
                    }

                    // Connecting may have switched the manager to offline mode, in which case this
                    // online load stops and IsReady stays false.
                    if (OfflineManager.IsOffline)
                    {
                        return;
                    }

                    if (!ValidateDataSource(dataSource))
                    {
                        return;
                    }
                }
                else
                {
                    using (DebugStopwatchManager.Create(StringDecryptor.Get(13406), true, ProfilerLevel.Normal))
                    {
                        if (DataSourceSettings == null)
                        {
                            DataSourceSettings = dataSource.GetDataSourceSettings();
                        }
                    }

                    // Rejected policies cancel the connection through the cancel exception rather
                    // than a plain return.
                    if (!DataSourceManager.ApplyPolicies(DataSourceSettings))
                    {
                        throw new UserCancelConnectionException();
                    }
                }

                // A two-factor locked source stops here unless validation succeeds.
                if (dataSource.IsTwoFactorLocked && !TwoFactorManager.Validate())
                {
                    return;
                }

                if (dataSource.IsAdvancedDataSource && RegistrationInfo.IsTrialExpired)
                {
                    UIService.ShowValidationMessage(string.Format(MsgResources.TheDataSourceXCantBeLoadedWithAnExpiredTrial, dataSource.Name));
                    return;
                }

                if (dataSource.DataSourceType == DataSourceType.SQLite)
                {
                    if (!CheckSQLiteDatabase(dataSource))
                    {
                        return;
                    }
                }

                if (!dataSource.Initialize())
                {
                    return;
                }

                if (!DataSourceManager.UpgradeDatabase())
                {
                    return;
                }

                // A failed security load throws with the current user name included in the
                // message, unlike most other checks, which return quietly.
                if (!SecurityManager.LoadSecurity(dataSource))
                {
                    throw new UserSecurityConnectionException(string.Format(
                        MsgResources.InvalidUserNameOrPasswordPleaseVerifyYourCredentials + StringDecryptor.Get(13471),
                        UIResources.lblUserName + StringDecryptor.Get(13486) + SecurityManager.SecurityDataSource.CurrentLoggedUserName));
                }

                // Without settings the security provider is not initialized at all; with settings
                // a failed initialization is logged and aborts the load.
                if (DataSourceSettings != null)
                {
                    if (!SecurityProviderManager.Provider.Initialize(dataSource, DataSourceSettings.SecurityProviderSettings))
                    {
                        LogManager.LogDebug(MsgResources.UnableToInitializeTheSecurityProvider + StringDecryptor.Get(13491) + SecurityProviderManager.Provider.Name, DebugLevel.Error, false);
                        return;
                    }
                }

                LogOfflineMode();

                UserEntity currentUser = SecurityManager.GetCurrentLoggedInUser();
                // Vault mode checks a different access right than the default mode.
                UserHasAccessMode accessMode = ApplicationService.IsVault ? UserHasAccessMode.Vault : UserHasAccessMode.Default;
                if (!SecurityManager.UserHasAccess(currentUser, accessMode))
                {
                    UIService.ShowMessage(MsgResources.AccessToTheDataSourceRefusedPleaseContactYourAdministrator);
                    return;
                }

                // Only when the user has no access to the configured repository and no
                // repositories are available at all is the connection cancelled; with other
                // repositories available loading continues.
                if (!RepositoryManager.HasAccessToRepository(DataSource.RepositoryID) && ArrayUtils.IsNullOrEmpty(RepositoryManager.Repositories))
                {
                    RepositoryEntity repository = DataSource.Security.GetRepository(DataSource.RepositoryID);
                    // The repository name falls back to the default label when the ID is empty,
                    // otherwise to a fixed text when the repository cannot be found.
                    string repositoryName = repository != null
                        ? repository.Name
                        : string.IsNullOrEmpty(DataSource.RepositoryID) ? UIResources.lblDefault : StringDecryptor.Get(13500);
                    string message = string.Format(MsgResources.UserXHasNotBeenGrantedAccessRightsToRepositoryYPleaseContactYourSystemAdministrator, SecurityManager.CurrentLoggedUserName, repositoryName);
                    UIService.ShowErrorMessage(message, false);
                    throw new UserCancelConnectionException();
                }

                if (loadConnections)
                {
                    Connection[] connections;
                    using (DebugStopwatchManager.Create(StringDecryptor.Get(13507), true, ProfilerLevel.Normal))
                    {
                        connections = dataSource.GetConnections();
                        // The first connection that IsRootConnection accepts becomes the root; if
                        // none matches, the previous root is kept.
                        Connection rootConnection = connections.FirstOrDefault(IsRootConnection);
                        if (rootConnection != null)
                        {
                            RootConnectionManager.RootConnection = rootConnection;
                        }
                    }

                    // IsReady is set before the tree is filled, so it is already true while
                    // caching or tree loading runs.
                    IsReady = true;

                    // Caching-enabled sources go through the cached loader; others build the tree
                    // directly from the fetched connections.
                    if (dataSource.CachingEnabled)
                    {
                        using (DebugStopwatchManager.Create(StringDecryptor.Get(13536), true, ProfilerLevel.Normal))
                        {
                            LoadCachedConnections(dataSource, connections, true);
                        }
                    }
                    else
                    {
                        using (DebugStopwatchManager.Create(StringDecryptor.Get(13573), true, ProfilerLevel.Normal))
                        {
                            LoadConnectionTree(dataSource, connections);
                        }
                    }
                }
                else
                {
                    IsReady = true;
                }

                // Reached only when every check passed, so the offline copy is saved only after a
                // successful load.
                OfflineManager.Save(dataSource);
            }
        }

        /// <summary>
        /// Writes four verbose log lines with the offline mode seen by the offline manager, the
        /// data source, the data source settings and custom security, and does nothing when the
        /// source does not support offline mode.
        /// </summary>
        private static void LogOfflineMode()
        {
            if (DataSource.SupportOfflineMode)
            {
                LogManager.LogDebug(DebugStopwatchManager.IndentMessage(StringDecryptor.Get(13606), OfflineManager.OfflineMode), DebugLevel.Verbose, false);
                LogManager.LogDebug(DebugStopwatchManager.IndentMessage(StringDecryptor.Get(13677), DataSource.OfflineMode), DebugLevel.Verbose, false);

                string settingsFormat = StringDecryptor.Get(13776);
                string settingsOfflineMode;
                // Missing settings are logged as an empty value instead of failing on a null
                // reference.
                if (DataSourceSettings != null)
                {
                    settingsOfflineMode = DataSourceSettings.OfflineMode.ToString();
                }
                else
                {
                    settingsOfflineMode = string.Empty;
                }

                LogManager.LogDebug(DebugStopwatchManager.IndentMessage(settingsFormat, settingsOfflineMode), DebugLevel.Verbose, false);
                LogManager.LogDebug(DebugStopwatchManager.IndentMessage(StringDecryptor.Get(13891), SecurityManager.CustomSecurity.OfflineMode), DebugLevel.Verbose, false);
            }
        }
        #endregion
    }
}
