/*
 * Helpers of the static ConnectionManager for loading, filtering, saving and looking up
 * connections of a data source. InitializeSource empties the in-memory state through Clear and
 * ClearInMemoryConnections, then rebuilds it by routing each incoming connection to the root slot,
 * the shared templates or the regular collection. FilterOfflineConnection chains two security
 * passes: first it hides children of secure groups the user cannot reach, then it drops
 * connections whose inherited security group denies access. Administrators bypass both passes. The
 * class keeps shared static state in _loadedEntries, _cachedGroups, _sessionEvents,
 * _virtualRootGroup and IsReady.
 */
#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager.Managers
{
using System;
using System.IO;
using System.Linq;
using System.Linq;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Services.Managers.SystemManager;

    public static partial class ConnectionManager
    {
        /// <summary>
        /// Returns true only when the user accepts the offline prompt and the switch to offline
        /// mode actually took effect; it then sets IsReady so the caller can skip the reload.
        /// </summary>
        private static bool PreventBeginReload(BaseConnectionDataSource dataSource)
        {
            if (dataSource.PromptForOfflineMode)
            {
                if (!dataSource.HasVerifiedPromptForOfflineMode)
                {
                    if (OfflineManager.OfflineModeAvailable(dataSource))
                    {
                        // The flag is set before the question is asked, so a No answer also stops
                        // this data source from prompting again.
                        dataSource.HasVerifiedPromptForOfflineMode = true;
                        if (UIService.ShowYesNoQuestionMessage(MsgResources.DoYouWantToConnectInOfflineMode) == System.Windows.Forms.DialogResult.Yes)
                        {
                            OfflineManager.GoOffline(dataSource, true);
                            // GoOffline may leave the application online; in that case the method
                            // falls through to false and the reload goes ahead.
                            if (OfflineManager.IsOffline)
                            {
                                IsReady = true;
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Drops the caches derived from the loaded entries; nulling the virtual root group leaves
        /// nothing stale behind for the next load.
        /// </summary>
        private static void ClearInMemoryConnections()
        {
            _cachedGroups.Clear();
            _sessionEvents.Clear();
            _virtualRootGroup = null;
        }

        private static void Clear(bool logEvent = true)
        {
            using (DebugStopwatchManager.Create(priority: ProfilerLevel.SLOW))
            {
                if (logEvent)
                {
                    // Each loaded connection gets a Terminated session event, and this must happen
                    // before _loadedEntries.Clear, which would leave nothing to log.
                    _loadedEntries.Connections.ForEach((c) => SessionLogManager.LogEvent(SessionLogType.Terminated, c));
                }

                _loadedEntries.Clear();
                ClearInMemoryConnections();
            }
        }

        /// <summary>
        /// A null connection is ignored; a null data source is logged and then resolved from the
        /// connection's DataSourceID.
        /// </summary>
        private static void Save(Connection connection, Connection oldConnection, BaseConnectionDataSource dataSource)
        {
            if (connection == null)
            {
                return;
            }

            if (dataSource == null)
            {
                LogManager.LogSilentError("dataSource is null");
                dataSource = DataSourceManager.FindDataSource(connection.DataSourceID);
            }
            // The save attempt is logged even when the lookup found no data source, and only then
            // does the method give up.
            LogSaveConnection(dataSource, connection);

            if (dataSource == null)
            {
                return;
            }

            // PermissionChanged is computed before the save so the data source sees it during
            // SaveConnection, and it is reset to false once the result has been logged.
            connection.PermissionChanged = PopulatePermissionChanged(connection, oldConnection);

            SaveConnectionLogResult result = SaveConnectionLogResult.NoChange;
            // A child connection is saved through its parent, so the whole parent entry is
            // persisted.
            var saved = dataSource.SaveConnection(connection.IsChild ? connection.Parent : connection);
            // The nullable result maps to the logged outcome: null stays NoChange, false is
            // SaveFailed, and true is SaveSucceed unless the password differs from oldConnection.
            // For example, a true result with an old password "a" and a new one "b" logs
            // SaveSucceedPasswordChanged.
            if (saved != null)
            {
                if (saved.Value)
                {
                    if (HasPasswordChanged(connection, oldConnection))
                    {
                        result = SaveConnectionLogResult.SaveSucceedPasswordChanged;
                    }
                    else
                    {
                        result = SaveConnectionLogResult.SaveSucceed;
                    }
                }
                else
                {
                    result = SaveConnectionLogResult.SaveFailed;
                }
            }
            LogEventSaveConnection(result, connection);
            connection.PermissionChanged = false;

        }

        /// <summary>
        /// Returns false only for a null connection or null data; otherwise it returns true, even
        /// when no data source could be found and the save was skipped through the null-conditional
        /// call.
        /// </summary>
        private static bool SaveEmbeddedAttachment(Connection connection, EmbeddedDataInfo data, BaseConnectionDataSource dataSource)
        {
            if (connection == null)
            {
                return false;
            }

            if (data == null)
            {
                return false;
            }

            if (dataSource == null)
            {
                LogManager.LogSilentError("dataSource is null");
                dataSource = DataSourceManager.FindDataSource(connection.DataSourceID);
            }

            //delete the old attachment
            var oldAttachment = AttachmentManager.GetEmbeddedAttachment(connection.ID.ToString(), data.SubType);
            // The existing embedded attachment is looked up by connection ID and subtype and
            // deleted before the new one is stored, so the new one replaces it.
            if (oldAttachment != null && dataSource != null)
            {
                dataSource.Attachment.DeleteAttachment(oldAttachment);
            }

            var attachment = new AttachmentItem();
            attachment.IsPrivate = true;


            var temp = string.Empty;
            string source;
            // With no path but raw bytes, the bytes go to a GUID-named file in the temp directory
            // and the stored Filename stays empty; otherwise the given path is used and its file
            // name is kept.
            if (String.IsNullOrEmpty(data.Path) && data.Data != null)
            {
                // Write temp file
                temp = FileUtils.Combine(FileManager.TempDirectory, Guid.NewGuid().ToString("N"));

                File.WriteAllBytes(temp, data.Data);

                source = temp;

                attachment.Filename = String.Empty;
            }
            else
            {
                source = data.Path;
                attachment.Filename = Path.GetFileName(source);
            }

            // A null subtype is stored as an empty string.
            attachment.PrivateSubType = StringUtils.NullToEmpty(data.SubType);
            attachment.ConnectionID = connection.ID;

            // The connection is forced out of any virtual group before the attachment is saved
            // against its ID.
            GroupConnectionTypeManager.EnsureNonVirtualGroup(connection);
            dataSource?.Attachment.SaveAttachment(attachment, source);

            // When the path branch ran, temp is still the empty string, and File.Exists returns
            // false for it, so only a temp file written here is deleted.
            if (File.Exists(temp))
            {
                File.Delete(temp);
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the in-memory collection from a fresh set of connections. Connection.IsLoading
        /// stays true for the whole rebuild and is reset in the finally block even if a step
        /// throws.
        /// </summary>
        private static void InitializeSource(BaseConnectionDataSource dataSource, Connection[] newConnections)
        {
            Clear();
            try
            {
                Connection.IsLoading = true;
                // The filtered result can be null, so it is replaced with an empty array before
                // the loop and before the add-on check run over it.
                newConnections = FilterLoadedConnections(newConnections, false);
                if (newConnections == null)
                {
                    newConnections = new Connection[] { };
                }
                // Offline state, shared templates and the root connection are cleared here because
                // the loop below repopulates each of them.
                OfflineManager.Clear(dataSource, false);
                TemplateManager.SharedTemplates.Clear();
                RootConnectionManager.Clear();

                foreach (var cn in newConnections)
                {
                    if (cn == null)
                    {
                        continue;
                    }

                    // Entries marked DisposeOnly are skipped entirely and never enter the
                    // collection.
                    if (cn.IntelligentCacheAction == IntelligentCacheAction.DisposeOnly)
                    {
                        continue;
                    }
                    // Migration runs before Initialize, so initialization sees the migrated
                    // values.
                    MigrationConnectionManager.MigrateConnection(dataSource, cn);
                    cn.Initialize();

                    if (cn.ConnectionType == ConnectionType.RootConnection)
                    {
                        RootConnectionManager.RootConnection = cn;
                    }
                    else
                    {
                        // An expired connection shows "#EXPIRED#" only while its status is still
                        // the default, so a status the user set is kept.
                        if (cn.MetaInformation.IsExpired)
                        {
                            if (ConnectionStatusManager.IsDefault(cn))
                            {
                                cn.Status = "#EXPIRED#";
                            }
                        }

                        if (string.IsNullOrEmpty(cn.CreatedBy))
                        {
                            cn.CreatedBy = UIResources.lblUnknown;
                        }

                        if (cn.SharedTemplate)
                        {
                            TemplateManager.AddSharedTemplate(cn, false);
                        }
                        else
                        {
                            // For a connection in several groups, the flag passed along is true
                            // only when the first group equals GroupMain. For example, Groups
                            // ["A","B"] gives true with GroupMain "A" and false with GroupMain
                            // "B"; with one group or none the flag is true.
                            if (cn.Groups.Length > 1)
                            {
                                string group = cn.Groups[0];
                                AddConnectionToConnectionCollection(cn, cn.GroupMain == group);
                            }
                            else
                            {
                                AddConnectionToConnectionCollection(cn, true);
                            }
                        }
                    }
                }

                // The add-on check covers the whole filtered array, including entries skipped
                // above, and the root connection is guaranteed to exist afterwards even if none
                // was loaded.
                AddOnManager.VerifyMissingAddons(newConnections, false);
                RootConnectionManager.EnsureRootConnectionExists();
            }
            finally
            {
                Connection.IsLoading = false;
            }
        }

        private static void RaiseRefreshEvents()
        {
        }

        /// <summary>
        /// Returns null when the connection is null, when no connector exists for its type and
        /// subtype, or when adding it to the collection fails. Otherwise it hands off to the full
        /// Prepare overload with fixed flags and resolves credentials only if they exist.
        /// </summary>
        internal static Connection Prepare(Connection connection, bool addToCollection, bool isSilent)
        {
            if (connection == null)
            {
                return null;
            }

            if (ConnectorManager.GetConnector(connection.ConnectionType, connection.ConnectionSubType) == null)
            {
                return null;
            }

            if (addToCollection)
            {
                if (!AddConnectionToConnectionCollection(connection))
                {
                    return null;
                }
            }

            return Prepare(connection, isSilent, false, false, true, true, CredentialResolveMode.ResolveIfExist);
        }

        private static Connection[] FilterConnections(Connection[] connections)
        {
            // A null or empty input becomes an empty array, so callers never receive null.
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return new Connection[0];
            }

            // In the RemoteDesktopManager application every connection is kept; otherwise any
            // connection that has at least one entry in Templates is dropped.
            if (ApplicationManager.IsRemoteDesktopManager)
            {
                return connections;
            }

            return connections.Where(cn => cn.Templates == null || cn.Templates.Length <= 0).ToArray();
        }

        private static Connection[] FilterConnections(Connection[] candidates, bool isOffline)
        {
            if (ArrayUtils.IsNullOrEmpty(candidates))
            {
                return new Connection[0];
            }

            // Administrators skip the check. For everyone else, group IDs come from the offline
            // cache or from the server, and they stay empty when there is no current user ID.
            if (SecurityManager.IsAdministrator)
            {
                return candidates;
            }

            var guids = new Guid[0];
            if (SecurityManager.UserInfoID.HasValue)
            {
                if (isOffline)
                {
                    guids = GroupInfoManager.GetOfflineUserGroupInfos();
                }
                else
                {
                    guids = SecurityManager.GetUserGroupInfos(SecurityManager.UserInfoID.Value, true);
                }
            }

            // Only connections with SecurityGroupInherited are tested against the user's groups;
            // all others pass unchanged.
            return candidates.Where(cn =>
            {
                if (cn.SecurityGroupInherited)
                {
                    var access = SecurityManager.HasAccess(cn.SecurityGroup, guids);
                    return access;
                }

                return true;
            }).ToArray();
        }

        private static Connection[] FilterOutUserGroupMembersConnections(Connection[] candidates, bool isOffline)
        {
            if (ArrayUtils.IsNullOrEmpty(candidates))
            {
                return new Connection[0];
            }

            if (SecurityManager.IsAdministrator)
            {
                return candidates;
            }

            // A list copy is edited here, so the caller's array is left untouched until the result
            // is returned.
            var newConnections = candidates.ToList();
            Connection[] secureConnectionGroups;
            if (isOffline)
            {
                secureConnectionGroups = OfflineManager.GetSecureConnectionGroups();
            }
            else
            {
                secureConnectionGroups = DataSource.GetSecureConnectionGroups();
                
                // When the online source returns no secure groups, the offline copy is used
                // instead; if both are empty, the candidates come back unfiltered.
                if (ArrayUtils.IsNullOrEmpty(secureConnectionGroups))
                {
                    secureConnectionGroups = OfflineManager.GetSecureConnectionGroups();
                }
            }

            if (ArrayUtils.IsNullOrEmpty(secureConnectionGroups))
            {
                return candidates;
            }

            var guids = new Guid[0];
            if (SecurityManager.UserInfoID.HasValue)
            {
                if (isOffline)
                {
                    guids = GroupInfoManager.GetOfflineUserGroupInfos();
                }
                else
                {
                    guids = SecurityManager.GetUserGroupInfos(SecurityManager.UserInfoID.Value, true);
                }
            }

            // For each secure group the user cannot access, its child connections are hidden from
            // the working list, so they vanish along with the group.
            foreach (var group in secureConnectionGroups)
            {
                if (group.SecurityGroupInherited && !SecurityManager.HasAccess(group.SecurityGroup, guids))
                {
                    HideChildConnections(group, newConnections, false);
                }
            }

            return newConnections.ToArray();
        }

        private static Connection[] FilterOfflineConnection(Connection[] connections, bool isOffline = false)
        {
            // Being offline while called with isOffline false is only logged; filtering still runs
            // in the requested mode.
            if (OfflineManager.IsOffline)
            {
                if (!isOffline)
                {
                    LogManager.LogSilentError("OfflineManager.IsOffline");
                }
            }
            try
            {
                // A null array throws on Length inside the try, so it also ends up as an empty
                // array through the catch.
                if (connections.Length == 0)
                {
                    return new Connection[0];
                }

                // The group-level pass runs first, and the per-connection security filter then
                // sees only what survived it.
                connections = FilterOutUserGroupMembersConnections(connections, isOffline);

                return FilterConnections(connections, isOffline);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                return new Connection[0];
            }
        }

        private static Connection FindJumpForwardHostConnection(Connection connection)
        {
            // A VPN set to an existing global session resolves to that session's connection,
            // whatever the jump settings say.
            if (connection.VPN.Application == VPNApplication.ExistingGlobalSession)
            {
                return FindConnection(connection.VPN.ExistingSessionID);
            }

            switch (connection.Jump.JumpType)
            {
                case JumpType.UseGateway:
                    // The inherited groups are walked in the reverse of the order
                    // GetInheritedGroups returns them, with manual overrides applied to each group
                    // before it is inspected.
                    var connections = GroupConnectionTypeManager.GetInheritedGroups(connection, true, false).ToList();
                    connections.Reverse();

                    foreach (var con in connections)
                    {
                        OverrideManager.ApplyConnectionOverride(con, OverrideMode.ManualOverrideBeforePrepare, false);
                        // The first group marked as a jump host wins. A group that itself uses a
                        // gateway defers to the next group, and any other jump type ends the
                        // search with null.
                        if (con.MetaInformation.IsJumpHost)
                        {
                            return con;
                        }

                        switch (con.Jump.JumpType)
                        {
                            case JumpType.UseGateway:
                                continue;
                            case JumpType.UseHost:
                                // A group whose jump host points back to the connection being
                                // resolved yields null instead of returning that connection as its
                                // own host.
                                if (con.Jump.ConnectionID == connection.ID)
                                {
                                    return null;
                                }

                                return FindConnection(con.Jump.ConnectionID);
                            default:
                                return null;
                        }
                    }
                    return null;
                case JumpType.UseHost:
                    return FindConnection(connection.Jump.ConnectionID);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Cuts the host at the first ordinal occurrence of the view-only suffix, dropping the
        /// suffix and anything after it; a host without the suffix is returned as is.
        /// </summary>
        private static string NormalizeToViewOnly(string host)
        {
            if (string.IsNullOrEmpty(host) || !host.Contains(Server.ApiWrapper.Constants.ViewOnlyConnectionSuffix))
            {
                return host;
            }

            var index = host.IndexOf(Server.ApiWrapper.Constants.ViewOnlyConnectionSuffix, StringComparison.Ordinal);
            return host.Substring(0, index);
        }

        private static string GetAddOnArchitecture()
        {
            // A non-empty architecture value v becomes "_v", for use as a name suffix; an empty
            // value adds nothing.
            if (!string.IsNullOrEmpty(SystemManager.RunningArchitectureBit))
            {
                return "_" + SystemManager.RunningArchitectureBit;
            }

            return string.Empty;
        }

        private static Connection TryGetConnection(Dictionary<string, WeakReference> dictionary, string name)
        {
            if (dictionary == null)
            {
                return null;
            }

            // The dictionary is locked for both the lookup and the removal, so concurrent readers
            // do not race on a stale key.
            lock (dictionary)
            {
                try
                {
                    if (dictionary.TryGetValue(name, out WeakReference reference))
                    {
                        if (reference != null && reference.IsAlive)
                        {
                            return reference.Target as Connection;
                        }

                        // An entry whose reference is null or already collected is removed, so
                        // dead keys are pruned as they are met.
                        dictionary.Remove(name);
                    }
                }
                catch (KeyNotFoundException)
                {
                }
            }

            return null;
        }

        private static List<OfflineChange> RefreshOfflineChanges(BaseConnectionDataSource dataSource)
        {
            // Returns null, not an empty list, when there are no offline changes.
            if (OfflineManager.HasOfflineChanges)
            {
                var stopwatchIndent = DebugStopwatchManager.IndentMessage("SecurityManager.UserInfoID: ", DebugLevel.Full);
                return OfflineManager.GetOfflineEdits(dataSource);
            }

            return null;
        }

        private static bool HasSessionChanged(BaseConnectionDataSource dataSource)
        {
            try
            {
                // A user cancellation propagates; any other failure counts as a changed session,
                // so the caller reloads instead of missing an update.
                return dataSource.HasSessionChanged();
            }
            catch (UserCancelConnectionException)
            {
                throw;
            }
            catch
            {
                return true;
            }
        }

        private static bool HasConnectionOverridesChanged(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return false;
            }

            // Unlike the session check, a failure here is logged at debug level and treated as no
            // change; only a user cancellation propagates.
            try
            {
                return dataSource.HasConnectionOverridesChanged();
            }
            catch (UserCancelConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns <c>true</c> if HasSecurityChanged returns true or user is going online
        /// </summary>
        private static bool HasSecurityChanged(BaseConnectionDataSource dataSource)
        {
            if (dataSource is null)
            {
                return false;
            }

            // Going online counts as a security change even when the data source reports none.
            if (dataSource.HasSecurityChanged() || dataSource.IsGoingOnline)
            {
                // The cache version is reset to MinVersion on every true result, including when
                // only IsGoingOnline triggered it.
                dataSource.ConnectionCacheVersion = BaseConnectionDataSource.MinVersion;
                return true;
            }

            return false;
        }

        private static bool ShouldDisableEditReadOnlyCheckbox(OpenConnectionMode mode)
        {
            // Returns true for Duplicate, Clone and Template, and false for every other mode.
            if (mode != OpenConnectionMode.Duplicate && mode != OpenConnectionMode.Clone)
                return mode == OpenConnectionMode.Template;

            return true;
        }

        private static void HandleConnectionResult(OpenConnectionParameter openParam, ConnectionResult result)
        {

        }

        private static void SilentRefreshConnections(Connection connection, bool isRework, bool isSingleConnectionRefresh = false)
        {
            if (connection == null)
            {
                return;
            }

            // The connections sharing this name are captured before the collection is changed
            // below, and each of them is fetched again afterwards.
            var delegators = _loadedEntries.Connections.Where(x => x.Name == connection.Name).ToList();

            // AddAndSave entries are handled through the white-list path; group types instead have
            // their children hidden in the loaded entries.
            if(connection.IntelligentCacheAction == IntelligentCacheAction.AddAndSave)
            {
                _loadedEntries.ConnectionOutsideWhiteList(connection);
            }
            else if (ConnectionDefinitionManager.IsGroupType(connection))
            {
                HideChildConnections(connection, _loadedEntries, true);
            }

            delegators.ForEach((cn) => FetchConnections(cn));

            // A rework also merges the connection into the offline copy.
            if (isRework)
            {
                OfflineManager.Merge(connection);
            }

            // Disposal comes last, after the fetches and the offline merge have used the
            // connection.
            if (connection.IntelligentCacheAction == IntelligentCacheAction.DisposeOnly)
            {
                connection.Dispose();
            }
        }

        private static bool HasPasswordChanged(Connection connection,
            Connection oldConnection)
        {
            // Returns false when either connection is null, since there is nothing to compare.
            if (connection == null)
            {
                return false;
            }

            if (oldConnection == null)
            {
                return false;
            }

            // Null passwords are normalized to empty, so null versus "" is not a change, while "a"
            // versus "b" is.
            var originalString = StringUtils.NullToEmpty(ExtractPassword(oldConnection, false));
            var currentString = StringUtils.NullToEmpty(ExtractPassword(connection, false));

            return originalString != currentString;
        }
    }

#pragma warning restore 1591
}
