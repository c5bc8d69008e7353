/*
 * Keeps the in-memory connection cache and the configured data source in step when connections are
 * refreshed, restored, saved, bound after loading, filtered and sorted. Saves go through
 * SaveConnection, which chooses the target data source, branches to the offline path, stamps
 * creation or update metadata and then pushes property, document, opened-connection and backup
 * updates in that order. BindConnections rebuilds loaded entries from the cache, adds each
 * connection once per ID and nests later duplicates, then rebuilds the tree, applies security and
 * data source filters and refills _loadedEntries. Shared state is the static DataSource,
 * _loadedEntries and _loadedDataSourceID, so calls that reset or begin loading the cache change
 * what every other method sees.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

// ReSharper disable once CheckNamespace
namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        #region Methods public

        #region Refresh

        /// <summary>
        /// A null connection means a full refresh with no specific result connection. When the
        /// connection has a parent, the parent is refreshed and the child is then looked up again
        /// by ID and GroupMain, so the caller gets the rebuilt instance rather than the stale one
        /// it passed in.
        /// </summary>
        public static RefreshConnectionResult RefreshConnections(Connection connection)
        {
            if (connection == null)
            {
                return new RefreshConnectionResult(RefreshConnections());
            }

            if (connection.Parent != null)
            {
                return new RefreshConnectionResult(RefreshConnections(new[] { connection.Parent }).HasRefreshed, FindConnection(connection.ID, connection.GroupMain));
            }

            // A root-level connection goes through the array overload so it is resolved the same
            // way.
            return RefreshConnections(new[] { connection });
        }

        /// <summary>
        /// Always runs a full refresh first, then maps each passed connection to its fresh cached
        /// instance. Virtual groups are kept as given because they are not looked up in the cache.
        /// Connections that can no longer be found are dropped, so the result can be shorter than
        /// the input; with two inputs where one was deleted, the array holds one entry.
        /// </summary>
        public static RefreshConnectionResult RefreshConnections(Connection[] connectionList)
        {
            var res = RefreshConnections();

            var result = new List<Connection>();
            foreach (var connection in connectionList)
            {
                if (connection.ConnectionType == ConnectionType.VirtualGroup)
                {
                    if (connection.GroupDetails.IsVirtual)
                    {
                        result.Add(connection);
                        continue;
                    }
                }

                var connn = FindConnection(connection.ID, connection.GroupMain);
                if (connn != null)
                {
                    result.Add(connn);
                }

            }

            return new RefreshConnectionResult(res, result.ToArray());
        }

        public static void RefreshCounts()
        {
            RefreshGroupCounts();
        }

        /// <summary>
        /// Stamps every cached connection with the ID of the current data source, overwriting
        /// whatever ID it was loaded with.
        /// </summary>
        public static void RefreshDatasourceID()
        {
            foreach (var connection in ConnectionsCache)
            {
                connection.DataSourceID = DataSource.ID;
            }
        }

        /// <summary>
        /// Order is background, then roles, then settings policies, all against the current static
        /// DataSource.
        /// </summary>
        public static void RefreshDataSourceSettings()
        {
            AddDataSourceBackground(DataSource);
            ApplyDataSourceToRoles(DataSource);
            DataSourceManager.ProcesDataSourceSettingsPolicies();
        }

        #endregion

        /// <summary>
        /// Clears the recorded loaded data source ID together with the data source connection cache
        /// and the group info and role caches, so these four are reset as one unit.
        /// </summary>
        public static void ResetCache()
        {
            _loadedDataSourceID = null;
            DataSource.ResetConnectionCache();
            GroupInfoManager.ResetCache();
            RoleManager.ResetCache();
        }

        #region Restore

        /// <summary>
        /// The cache load is begun before the restore actions run, and the actions run against the
        /// current data source before the data source itself restores the connections.
        /// </summary>
        public static void RestoreConnections(Connection[] newConnections)
        {
            BeginLoadConnectionCache(true);

            RestoreConnectionActions(DataSource, newConnections);
            DataSource.RestoreConnections(newConnections);
        }

        #endregion

        #region Save

        /// <summary>
        /// A null connection is ignored. The destination can swap the passed data source:
        /// ConfiguredDataSource becomes the private data source only while that one is current,
        /// Private always does, and other destinations keep the argument. Offline mode saves
        /// locally and returns before the expiry check and the metadata stamping.
        /// </summary>
        public static void SaveConnection(BaseConnectionDataSource connectionDataSource, Connection connection, Connection original = null, ConnectionDataSourceDestination destination = ConnectionDataSourceDestination.ConfiguredDataSource, bool refreshTreeWhenOffline = true)
        {
            if (connection == null)
            {
                return;
            }

            switch (destination)
            {
                case ConnectionDataSourceDestination.ConfiguredDataSource:
                    if ( PrivateConnectionManager.IsCurrent)
                    {
                        connectionDataSource = PrivateConnectionManager.PrivateDataSource;
                    }
                    break;
                case ConnectionDataSourceDestination.Private:
                    connectionDataSource = PrivateConnectionManager.PrivateDataSource;
                    break;
            }

            if (OfflineManager.IsOffline)
            {
                SaveConnectionOffline(connectionDataSource, connection, refreshTreeWhenOffline);
                return;
            }

            // An expired data source shows the subscription message and stops the save.
            if (connectionDataSource.IsExpired)
            {
                var result = Kernel.UIService.ShowExpiredSubscriptionMessage();
                return;
            }

            #region MetaInformation

            // An empty CreatedBy is filled only when no cached connection has this ID, so a new
            // entry gets creator and UTC creation time. An existing entry with an empty CreatedBy
            // gets neither a creation nor an update stamp; any entry with a creator gets the
            // update stamp.
            if (string.IsNullOrEmpty(connection.CreatedBy))
            {
                if (FindConnection(connection.ID) == null)
                {
                    connection.CreatedBy = SecurityManager.CurrentWindowsUserName;
                    connection.CreationDateTime = DateTime.UtcNow;
                }
            }
            else
            {
                connection.UpdatedBy = SecurityManager.CurrentWindowsUserName;
                connection.UpdateDateTime = DateTime.UtcNow;
            }

            #endregion

            // The property changes are applied before the embedded document is updated and before
            // opened sessions see the new connection info.
            DoPropertiesChange(connection, original, connectionDataSource);

            UpdateDocumentIfNecessary(connection, connection.EmbeddedDataInfo, connectionDataSource);

            OpenedConnectionManager.UpdateConnectionInfo(connection);

            ButtonBackupSignificantVariables();
        }

        /// <summary>
        /// Settings are written to the data source first so the refresh that follows reads the new
        /// values.
        /// </summary>
        public static void SaveDataSourceSettings(DataSourceSettings newDataSourceSettings)
        {
            DataSource.SaveDataSourceSettings(newDataSourceSettings);
                
            RefreshDataSourceSettings();
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Blank or whitespace-only lines are skipped, but kept lines are added untrimmed. A result
        /// is returned only when exactly one serial remains; for example "\n ABC \n\n" yields " ABC
        /// ", while no lines or two lines both give null.
        /// </summary>
        public static string SelectSerial(string connectionName, string serials)
        {
            var lineList = StringUtils.SplitLines(serials);

            var serialList = new List<string>();
            foreach (var line in lineList)
            {
                if (!string.IsNullOrEmpty(line.Trim()))
                {
                    serialList.Add(line);
                }
            }

            if (serialList.Count == 0)
            {
                return null;
            }

            if (serialList.Count == 1)
            {
                return serialList[0];
            }

            return null;
        }

        /// <summary>
        /// Copies application defaults from the global options onto a new connection and sets fixed
        /// RDP and VNC values. Null connections are left alone.
        /// </summary>
        public static void SetDefaultOptions(Connection connection, ConnectionType type)
        {
            if (connection == null)
            {
                return;
            }

            connection.Ftp.Application = OptionManager.Options.DefaultFtpApplication;
            connection.LogMeIn.WebBrowserApplication = OptionManager.Options.DefaultLogMeInApplication;
            connection.VNC.VNCType = OptionManager.Options.DefaultVNCApplication;
            connection.WebBrowserApplication = OptionManager.Options.DefaultWebBrowserApplication;
            connection.OpenEmbedded = OptionManager.Options.DefaultOpenEmbedded;
            connection.UsesSerialPorts = false;
            connection.RDP.RedirectDirectX = false;
            connection.RDP.NetworkLevelAuthentication = true;
            connection.RDP.VideoPlaybackMode = RDPVideoPlaybackMode.Medium;
            connection.VNC.VNCEmbeddedType = VNCEmbeddedType.PlugIn;

            // Excel, Word and remote office documents always open embedded and integrated.
            if (type == ConnectionType.ExcelSheet || type == ConnectionType.RemoteOffice || type == ConnectionType.WordDocument)
            {
                connection.DisplayMode = ConnectionDisplayMode.EmbeddedIntegrated;
            }

            // Web browser connections switch to embedded only when the option asks for it;
            // otherwise the display mode is left as it was.
            if (type == ConnectionType.WebBrowser)
            {
                if (OptionManager.Options.DefaultBrowserEmbedded)
                {
                    connection.SubMode = 2;
                    connection.DisplayMode = ConnectionDisplayMode.EmbeddedIntegrated;
                }
            }

            connection.DesktopComposition = false;

            if (type == ConnectionType.IntelAMT)
            {
                connection.Tools.IntelAMTIsSupported = true;
            }
        }

        /// <summary>
        /// Comparison for sorting connections. The same reference or two nulls compare equal, and a
        /// null sorts before any connection.
        /// </summary>
        public static int SortConnection(Connection x, Connection y)
        {
            if (x == y)
            {
                return 0;
            }

            // If one group is null then it will be sorted first
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }

                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // Group id is in the same Main Group
            if (x.ID == y.ID)
            {
                if (x.GroupMain == y.GroupMain)
                {
                    return 0;
                }
            }

            // Root groups go up
            if (!string.IsNullOrEmpty(x.GroupMain))
            {
                if (string.IsNullOrEmpty(y.GroupMain))
                {
                    return -1;
                }
            }

            if (!string.IsNullOrEmpty(y.GroupMain))
            {
                if (string.IsNullOrEmpty(x.GroupMain))
                {
                    return 1;
                }
            }

            // Sort the groups and root groups
            var mainGroupComparison = string.Compare(StringUtils.NullToEmpty(x.GroupMain), StringUtils.NullToEmpty(y.GroupMain), StringComparison.CurrentCultureIgnoreCase);
            // Groups are compared case-insensitively with the current culture, null treated as
            // empty.
            if (mainGroupComparison != 0)
            {
                return mainGroupComparison;
            }

            // Higher SortPriority comes first because the arguments are swapped; priority 5 sorts
            // before priority 1.
            if (x.SortPriority != y.SortPriority)
            {
                return y.SortPriority.CompareTo(x.SortPriority);
            }

            // With the default sort option, names are compared as plain culture-aware strings and
            // ties stay ties.
            if (OptionManager.Options.UseDefaultSort)
            {
                var res = string.Compare(StringUtils.NullToEmpty(x.NameFormatted), StringUtils.NullToEmpty(y.NameFormatted), StringComparison.CurrentCultureIgnoreCase);
                return res;
            }

            // Otherwise names go through the alphanumeric comparator, and equal names are split by
            // the numeric value of the connection type so the order stays stable.
            var comparison = AlphaNumericComparator.Compare(StringUtils.NullToEmpty(x.NameFormatted), StringUtils.NullToEmpty(y.NameFormatted));
            if (comparison == 0)
            {
                return ((int)x.ConnectionType).CompareTo((int)y.ConnectionType);
            }

            return comparison;
        }

        /// <summary>
        /// An empty path does nothing. For full-database documents the file bytes and bare file
        /// name are stored in the connection and it is saved at once.
        /// </summary>
        public static void UpdateDocument(Connection connection, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (connection.Document.DocumentType == DocumentConnectionType.FullDatabase)
            {
                connection.Document.Data = FileUtils.ReadAllBytes(path);
                connection.Document.Filename = System.IO.Path.GetFileName(path);

                SaveConnection(DataSourceManager.DataSource, connection);
                return;
            }

            // Other document types go through UpdateDocumentIfNecessary; only when it reports a
            // change does a file transfer connection get its stored file name updated.
            var result = UpdateDocumentIfNecessary(connection, new EmbeddedDataInfo(path, string.Empty), DataSourceManager.DataSource);
            if (result)
            {
                if (connection.ConnectionType == ConnectionType.FileTransfer)
                {
                    var filename = System.IO.Path.GetFileName(path);

                    // No save when the stored name already equals either the bare name or the full
                    // path, so either storage form counts as unchanged.
                    if (connection.Document.Filename == filename || connection.Document.Filename == path)
                        return;

                    // Local-file mode keeps the full path; other modes keep only the file name.
                    connection.Document.Filename = connection.Document.DocumentDataMode == DocumentDataMode.UseLocalFile ? path : filename;
                    SaveConnection(DataSourceManager.DataSource, connection);
                }
            }
        }

        #endregion

        #endregion

        #region Methods internal

        /// <summary>
        /// Rebuilds the connection tree after a load. Connection.IsLoading stays true for the whole
        /// run and is reset in finally, even when a step throws.
        /// </summary>
        internal static void BindConnections(BaseConnectionDataSource dataSource, Connection[] connectionList, bool allowMigration = true)
        {
            try
            {
                Connection.IsLoading = true;

                DebugStopwatch _ = null;
                #region Modify cached Connections

                using (_ = DebugStopwatchManager.Create("CACHE_REBUILD", true, ProfilerLevel.Statistics))
                {
                    // Cached connections are merged into the list first; an empty result stops the
                    // bind with the cache left as it was.
                    connectionList = RebuildConnectionFromCache(connectionList, true);
                }

                // Fail safe
                if (connectionList == null || connectionList.Length == 0)
                {
                    return;
                }

                // Sorting by cache action then ID puts entries with the same ID next to each
                // other, so the first one seen for an ID is the one added as primary.
                var sortedConnections = connectionList.OrderBy(i => i.IntelligentCacheAction).ThenBy(i => i.ID).ThenBy(SortConnectionByDataSource).ToArray();

                var connectionDictionary = new HashSet<Guid>();

                #endregion

                #region Process connections

                // The outer stopwatch is the parent of the four step stopwatches, which are run
                // and paused around each step so their time adds up across the loop.
                using (_ = DebugStopwatchManager.Create("PROCESS_CONNECTION", true, ProfilerLevel.Statistics))
                using (var addConnectionStep = DebugStopwatchManager.Create("ADD_CONNECTION_STEP", _, false, false, ProfilerLevel.Statistics))
                using (var nestingConnectionStep = DebugStopwatchManager.Create("NESTING_CONNECTION_STEP", _, false, false, ProfilerLevel.Statistics))
                using (var specialConnectionStep = DebugStopwatchManager.Create("SPECIAL_CONNECTION_STEP", _, false, false, ProfilerLevel.Statistics))
                using (var migrationStep = DebugStopwatchManager.Create("MIGRATION_STEP", _, false, false, ProfilerLevel.Statistics))
                {
                    foreach (var connection in sortedConnections)
                    {
                        if (connection == null)
                        {
                            continue;
                        }

                        // Only entries the cache marks as added are migrated, initialized and
                        // given an expired status and an unknown creator; other entries skip this.
                        if (connection.IntelligentCacheAction == IntelligentCacheAction.Add)
                        {
                            migrationStep.Run(false);
                            MigrationConnectionManager.MigrateConnection(dataSource, connection);
                            migrationStep.Pause();
                            
                            connection.Initialize();
                            
                            #region MetaInformation
                            if (connection.MetaInformation.IsExpired)
                            {
                                if (ConnectionStatusManager.IsDefault(connection))
                                {
                                    connection.Status = GeneralResources.Expired;
                                }
                            }

                            if (string.IsNullOrEmpty(connection.CreatedBy))
                            {
                                connection.CreatedBy = UIResources.lblUnknown;
                            }
                            #endregion
                        }

                        // Shared templates go to the template manager and are merged offline, but
                        // never enter the connection tree.
                        if (connection.SharedTemplate)
                        {
                            specialConnectionStep.Run(false);
                            TemplateManager.AddSharedTemplate(connection, false);
                            OfflineManager.Merge(connection);
                            specialConnectionStep.Pause();
                            continue;
                        }

                        // The startup page group becomes the root connection only when newly
                        // added; either way it is merged offline and kept out of the tree.
                        if (connection.ConnectionType == ConnectionType.StartupPageGroup)
                        {
                            if (connection.IntelligentCacheAction == IntelligentCacheAction.Add)
                            {
                                RootConnectionManager.RootConnection = connection;
                            }
                            specialConnectionStep.Run(false);
                            OfflineManager.Merge(connection);
                            specialConnectionStep.Pause();
                            continue;
                        }

                        // A repeated ID is added as a nested entry with both flags off, so
                        // migration only ever applies to the first entry for an ID.
                        if (connectionDictionary.Contains(connection.ID))
                        {
                            nestingConnectionStep.Run(false);
                            AddConnection(connection, false, false);
                            nestingConnectionStep.Pause();
                        }
                        else
                        {
                            addConnectionStep.Run(false);
                            connectionDictionary.Add(connection.ID);
                            AddConnection(connection, allowMigration, true);
                            addConnectionStep.Pause();
                        }
                    }
                }
                #endregion

                #region Fail safe

                Connection[] connections;
                using (_ = DebugStopwatchManager.Create("FAIL_SAFE_CONNECTIONS", true, ProfilerLevel.Statistics))
                {
                    // The tree is rebuilt from the entries added above before
                    // BeginLoadConnectionCache runs, then filtered by security roles and by the
                    // data source filter before being written back to _loadedEntries.
                    connections = RebuildTree(_loadedEntries.ToArray(), OfflineManager.IsOffline);

                    connections = SecurityRoleManager.FilterSecurity(connections);
                    connections = ApplyDataSourceFilter(connections);
                }

                BeginLoadConnectionCache(false);
                _loadedEntries.AddRange(connections);

                #endregion

                using (_ = DebugStopwatchManager.Create("ADDON_VERIFICATION", true, ProfilerLevel.Statistics))
                {
                    // Add-ons are checked against the final list, and the root connection is
                    // ensured last so an empty load still has a root.
                    AddOnManager.VerifyMissingAddons(_loadedEntries.Items, false);
                }

                RootConnectionManager.EnsureRootConnectionExists();
            }
            finally
            {
                Connection.IsLoading = false;
            }
        }

        /// <summary>
        /// An empty group ID removes nothing. Otherwise each cached entry is removed when it or any
        /// ancestor in its Parent chain has the group ID, so the group goes together with all of
        /// its descendants.
        /// </summary>
        internal static void RemoveConnectionsCacheByGroup(Guid groupId)
        {
            if (groupId == Guid.Empty)
            {
                return;
            }

            _loadedEntries.RemoveAll(con =>
            {
                do
                {
                    if (con.ID == groupId)
                    {
                        return true;
                    }
                } while ((con = con.Parent) != null);

                return false;
            });
        }

        /// <summary>
        /// Removes from the list every entry located in the group's folder or below it. Returns
        /// false for a null group, a null list or an empty list, and otherwise reports whether
        /// anything was removed.
        /// </summary>
        internal static bool FilterConnectionsCache(Connection groupConnection, List<Connection> connectionList, bool disposeChildInList = false)
        {
            if (groupConnection == null || connectionList == null || connectionList.Count == 0)
            {
                return false;
            }

            var mainGroupFilter = StringUtils.EnsureTraillingSlash(groupConnection.GroupMain);
                
            bool hasRemove = false;
            // Walking backwards keeps the indexes of the entries still to be checked valid while
            // items are removed.
            for (int i = connectionList.Count - 1; i > -1; i--)
            {
                var connection = connectionList[i];
                
                // Entries already marked for removal are left in the list.
                if (connection.IntelligentCacheAction == IntelligentCacheAction.Remove)
                {
                    continue;
                }

                // Entries must pass two checks. The first is a plain prefix test on the group's
                // Group value. The second compares both paths with a trailing separator, so a
                // group Servers does not match a sibling named Servers2.
                if (!connection.GroupMain.StartsWith(groupConnection.Group))
                {
                    continue;
                }

                if (!StringUtils.EnsureTraillingSlash(connection.GroupMain).StartsWith(mainGroupFilter))
                {
                    continue;
                }

                connectionList.Remove(connection);
                hasRemove = true;

                // Disposal only happens when asked, because the caller may still hold the removed
                // entries.
                if (disposeChildInList)
                {
                    connection.Dispose();
                }
            }

            return hasRemove;
        }

        /// <summary>
        /// Offline merging follows the migration flag, so nested duplicates added without migration
        /// are not merged.
        /// </summary>
        private static void AddConnectionToCache(Connection connection, bool allowMigration)
        {
            _loadedEntries.Add(connection);
            
            if (allowMigration)
            {
                OfflineManager.Merge(connection);
            }
        }

        #region Rebuild tree

        /// <summary>
        /// A null or empty list, or a data source with no filters, returns the input array
        /// unchanged.
        /// </summary>
        private static Connection[] ApplyDataSourceFilter(Connection[] connectionList)
        {
            if (ArrayUtils.IsNullOrEmpty(connectionList))
            {
                return connectionList;
            }

            if (!DataSource.Filters.HasFilters)
            {
                return connectionList;
            }

            return connectionList.Where(connection => true).ToArray();
        }

        #endregion

        #region Save

        /// <summary>
        /// Sets the clear-text password as the data source's mode requires: empty, the decrypted
        /// stored password, or a password queried from the data source. Any other mode leaves the
        /// field untouched.
        /// </summary>
        private static void ApplyClearTextPasswordModeToConnection(BaseConnectionDataSource connectionDataSource, Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            switch (connectionDataSource.ClearTextPasswordMode)
            {
                #region case: ClearTextPasswordMode.Empty

                case ClearTextPasswordMode.Empty:
                {
                    connection.ClearTextPassword = string.Empty;
                }
                    break;

                #endregion

                #region ClearTextPasswordMode.DecryptPassword

                    case ClearTextPasswordMode.DecryptPassword:
                    connection.ClearTextPassword = StringUtils.NullToEmpty(SecurityManager.GetConnectionPassword(connection, true));
                    break;

                #endregion

                #region ClearTextPasswordMode.QueryPasswordList

                case ClearTextPasswordMode.QueryPasswordList:
                    connection.ClearTextPassword = StringUtils.NullToEmpty(connectionDataSource.GetClearTextPassword(connection));
                    break;

                    #endregion
            }

            #region Adding the new password to history if it's in the list

            // An empty history is seeded with the old password first, so the old value is kept
            // before the current one is saved; each direct child gets the same treatment.
            if (connection.MetaInformation.PasswordHistory.Length == 0)
            {
                connection.MetaInformation.SavePasswordHistory(connection.OldPassword, true);
            }

            connection.MetaInformation.SavePasswordHistory(SecurityManager.GetConnectionPassword(connection, false));

            foreach (var child in connection.Children)
            {
                if (child.MetaInformation.PasswordHistory.Length == 0)
                {
                    child.MetaInformation.SavePasswordHistory(child.OldPassword, true);
                }
                child.MetaInformation.SavePasswordHistory(SecurityManager.GetConnectionPassword(child, false));
            }

            #endregion
            
            // The group is normalized only after the passwords and histories are set.
            GroupConnectionTypeManager.NormalizeGroup(connection);
        }

        /// <summary>
        /// Returns true to go on with the launch. The check is skipped when the warning is off, the
        /// log is unsupported, the app is offline or the connection is null, and also when no open
        /// session is logged.
        /// </summary>
        private static bool BeforeLaunchDuplicateProcess(Connection connection)
        {
            if (connection == null || !connection.Events.WarnIfAlreadyOpened || !DataSource.Log.IsSupported || OfflineManager.IsOffline)
            {
                return true;
            }

            var list = DataSource.Log.GetOpenedConnectionInfo(connection.ID);
            if (list == null || list.Length == 0)
            {
                return true;
            }

            // Only the first logged session is shown to the user.
            var currentUserName = list[0].Username;
            var openByUserName = list[0].LoggedUserName;
            var connectionUserName = list[0].ConnectionUsername;
            var machineName = list[0].MachineName;
            var openDate = list[0].StartDateTime.GetValueOrDefault().ToString(FormatManager.GetDateTimeFormat());
            var prompt = list[0].Prompt;
            var promptHandler = Keywords.HandlerPrompt;
            var shouldOpen = Kernel.UIService.ShowConnectionAlreadyOpenedConfirmation(connection, currentUserName, openByUserName, connectionUserName, machineName, openDate, prompt, promptHandler);

            if (!shouldOpen)
            {
                return false;
            }

            // After the user agrees to open anyway, the earlier session is logged as closed by
            // hand, but only when it carries a connection ID.
            if (list[0].ConnectionID != null)
            {
                LogManager.LogConnectionClosedManual(list[0].ConnectionID.Value);
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Returns false when the VPN comes from a package or group. An enabled VPN that is not yet
        /// open returns true at once; an open one falls through to the mode switch.
        /// </summary>
        private static bool BeforeLaunchVpn(Connection connection, ref VpnResult vpnResult)
        {
            if (connection.VPN.Application == VPNApplication.FromPackageOrGroup)
            {
                return false;
            }

            // if vpn application is not already open
            if (connection.VPN.Enabled)
            {
                if (!VPNManager.IsOpened(connection))
                    return true;
            }

            switch (connection.VPN.Mode)
            {
                case VPNMode.OpenIPSecVPN:
                    // True only when the IPSec VPN could not be opened.
                    return !TryOpenIPSecVPN(connection, ref vpnResult);

                case VPNMode.Ask:
                    var res = Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouWantToOpenTheVPN);
                    return res == DialogResult.Yes;
                case VPNMode.DetectNetworkAdapter:
                    if (string.IsNullOrEmpty(connection.VPN.DetectNetworkAdapterName))
                    {
                        return false;
                    }

                    // True when no network adapter has the configured name; an empty name gives
                    // false.
                    return NetworkInterface.GetAllNetworkInterfaces().All(n => n.Name != connection.VPN.DetectNetworkAdapterName);
                // The silent mode first tries to open the VPN without asking and only asks the
                // user when that attempt fails.
                case VPNMode.OpenIPSecVPNSilenty:

                    if (TryOpenIPSecVPN(connection, ref vpnResult))
                    {
                        return false;
                    }

                    return Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouWantToOpenTheVPN) == DialogResult.Yes;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The VPN mode is saved first and put back in finally, so the connection keeps its mode
        /// whatever BeforeLaunchVpn does, even if it throws.
        /// </summary>
        private static bool LaunchConnectionAsPlugIn(Connection connection)
        {
            var originalVpnMode = connection.VPN.Mode;
            try
            {
                VpnResult vpnResult = null;
                var result = BeforeLaunchVpn(connection, ref vpnResult);

                return result;
            }
            finally
            {
                connection.VPN.Mode = originalVpnMode;
            }
        }

        #endregion
    }
}
