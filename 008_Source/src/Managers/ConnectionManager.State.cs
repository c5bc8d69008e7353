using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        internal partial class ConnectionBag
        {
            public List<Connection> Connections => List;

            public List<Connection> ConnectionList => List;

            public Connection[] Items => ToArray();

            public Dictionary<string, Connection> AllGroups => GroupDictionary;

            public bool IsForcedDirty { get; private set; }

            public void AddConnection(Connection connection)
            {
                Add(connection);
            }

            public void AddConnections(Connection[] connections)
            {
                AddRange(connections);
            }

            public void Load(Connection[] connections)
            {
                Clear();
                AddRange(connections);
            }

            public void SetConnections(Connection[] connections)
            {
                Load(connections);
            }

            public void RemoveConnection(Connection connection)
            {
                Remove(connection);
            }

            public void RemoveConnection(Predicate<Connection> match)
            {
                RemoveAll(match);
            }

            public void ClearConnections()
            {
                Clear();
            }

            public Connection[] GetConnections()
            {
                return ToArray();
            }

            public Connection[] GetEntries()
            {
                return ToArray();
            }

            public void Lock(bool force)
            {
                Sort(force);
            }

            public void ValidateConnections(bool force)
            {
                Sort(force);
            }

            public void SetDirty()
            {
                IsForcedDirty = true;
                UpdateConnectionTime();
            }

            public void ConnectionOutsideWhiteList(Connection connection)
            {
                Remove(connection);
            }

            private void ResetDictionary()
            {
                _dictionaryByPath = null;
            }
        }

        internal class ConnectionCache : ConnectionBag
        {
        }

        internal class UIConnectionList : ConnectionCache
        {
        }

        internal class DeserializerConnection : ConnectionCache
        {
        }

        internal class GroupConnectionCache
        {
            private readonly Dictionary<string, Connection> _groups = new Dictionary<string, Connection>(StringComparer.OrdinalIgnoreCase);

            public Connection Get(string groupName)
            {
                Connection connection;
                return _groups.TryGetValue(groupName ?? string.Empty, out connection) ? connection : null;
            }

            public void Add(string groupName, Connection connection)
            {
                _groups[groupName ?? string.Empty] = connection;
            }

            public void Clear()
            {
                _groups.Clear();
            }
        }

        #region State

        private static BaseConnectionDataSource _dataSource;

        private static string _loadedDataSourceID;

        private static string _loadedRepositoryID;

        private static readonly System.Timers.Timer _autoRefreshTimer = new System.Timers.Timer();

        private static readonly Dictionary<BaseConnectionDataSource, bool> _connectionLoadByDataSource = new Dictionary<BaseConnectionDataSource, bool>();

        private static bool _refreshingConnections;

        private static int _subConnectionCount;

        private static readonly Dictionary<string, WeakReference> _cachedGroups = new Dictionary<string, WeakReference>();

        private static readonly Dictionary<string, WeakReference> _sessionEvents = new Dictionary<string, WeakReference>();

        private static Connection _virtualRootGroup;

        private static DataSourceSettings dataSourceSettingsCache => _dataSourceSettings;

        private static UIConnectionList connectionsCache
        {
            get { return _loadedEntries; }
            set
            {
                if (value == null)
                {
                    _loadedEntries.Clear();
                }
            }
        }

        private static readonly GroupConnectionCache groupConnections = new GroupConnectionCache();

        private static readonly object refreshConnectionLock = new object();

        public static event Action ConnectionsChanged;

        #endregion

        #region Members other parts call

        public static void AddConnection(BaseConnectionDataSource connectionDataSource, Connection connection)
        {
            AddConnection(connectionDataSource, connection, connection.SharedTemplate);
        }

        public static void DeleteConnections(BaseConnectionDataSource dataSource, Connection[] connections, bool confirm)
        {
            foreach (var connection in connections ?? new Connection[0])
            {
                DeleteConnection(dataSource, connection);
            }
        }

        public static void DeleteConnections(Guid connectionID)
        {
            var connection = FindConnection(connectionID);
            if (connection != null)
            {
                DeleteConnection(DataSource, connection);
            }
        }

        public static void DoMergeConnections(BaseConnectionDataSource dataSource, IEnumerable<Connection> connections, bool save)
        {
            foreach (var connection in connections)
            {
                var existing = FindConnection(connection.ID);
                if (existing != null)
                {
                    _loadedEntries.Remove(existing);
                }

                _loadedEntries.Add(connection);
                if (save)
                {
                    Save(connection, existing, dataSource);
                }
            }
        }

        public static void RemoveConnectionByID(Guid connectionID)
        {
            _loadedEntries.RemoveAll(c => c.ID == connectionID);
        }

        public static bool RemoveConnectionsInGroup(Connection connectionGroup, List<Connection> result, bool dispose)
        {
            var count = _loadedEntries.List.Count();
            RemoveConnectionsInGroup(connectionGroup.Group, result, dispose);
            return _loadedEntries.List.Count() < count;
        }

        public static void RemoveConnectionsInGroup(string group, List<Connection> result, bool dispose)
        {
            var inGroup = _loadedEntries.List.Where(c => c.Groups.Contains(group)).ToArray();
            _loadedEntries.RemoveAll(c => inGroup.Contains(c));
            foreach (var connection in inGroup)
            {
                result?.Add(connection);
                if (dispose)
                {
                    connection.Dispose();
                }
            }
        }

        public static bool LoadConnections(bool reconnect)
        {
            IsInLogOffState = false;
            return LoadConnections(DataSource);
        }

        #endregion

        #region Helpers under other names

        private static void DoPropertiesChange(Connection connection, Connection original, BaseConnectionDataSource dataSource)
        {
            Save(connection, original, dataSource);
        }

        private static void DoDataSource_Changed(Connection connection, Connection original, BaseConnectionDataSource dataSource)
        {
            Save(connection, original, dataSource);
        }

        private static bool UpdateDocumentIfNecessary(Connection connection, EmbeddedDataInfo data, BaseConnectionDataSource dataSource)
        {
            return SaveEmbeddedAttachment(connection, data, dataSource);
        }

        private static bool DoDataProvider_Changed(Connection connection, EmbeddedDataInfo data, BaseConnectionDataSource dataSource)
        {
            return SaveEmbeddedAttachment(connection, data, dataSource);
        }

        private static void LogEventSaveConnection(SaveConnectionLogResult result, Connection connection)
        {
            LogConnectionSaved(result, connection);
        }

        private static void RefreshGroupCounts()
        {
            RefreshSessionNumber();
        }

        private static void SortConnections(List<Connection> connections)
        {
            SortList(connections);
        }

        private static Connection GetCachedGroup(Dictionary<string, WeakReference> cache, string name)
        {
            return TryGetConnection(cache, name);
        }

        private static void SetCachedGroup(Dictionary<string, WeakReference> cache, string name, Connection connection)
        {
            RegisterSessionEvent(cache, name, connection);
        }

        // The data source loaded last, or none loaded yet: its offline cache is not reset at the first load after a start
        private static bool SameDataSource(BaseConnectionDataSource dataSource)
        {
            return string.IsNullOrEmpty(_loadedDataSourceID) || IsSameDataSource(dataSource);
        }

        private static bool IsRootConnection(Connection connection)
        {
            return connection.IsRoot;
        }

        private static List<OfflineChange> GetOfflineData(BaseConnectionDataSource dataSource)
        {
            return RefreshOfflineChanges(dataSource);
        }

        private static bool HasConnectionOverrides(BaseConnectionDataSource dataSource)
        {
            return HasConnectionOverridesChanged(dataSource);
        }

        private static Connection[] FilterLoadedConnections(Connection[] connections, bool isOffline)
        {
            return FilterOfflineConnection(connections, isOffline);
        }

        private static void LoadConnectionTree(BaseConnectionDataSource dataSource, Connection[] connections)
        {
            InitializeSource(dataSource, connections);
        }

        private static void LoadCachedConnections(BaseConnectionDataSource dataSource, Connection[] connections, bool reload)
        {
            InitializeSource(dataSource, connections);
        }

        private static bool NormalLoadingOfTheConnectionTree(BaseConnectionDataSource dataSource, bool loadConnections)
        {
            LoadDataSource(dataSource, loadConnections);
            return IsReady;
        }

        private static void RefreshConnection(bool force)
        {
            RefreshConnections();
        }

        private static bool IsTokenNeeded(BaseConnectionDataSource dataSource)
        {
            return PreventBeginReload(dataSource);
        }

        #endregion

        #region Small helpers

        private static bool AddConnectionToConnectionCollection(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            if (!_loadedEntries.List.Contains(connection))
            {
                _loadedEntries.Add(connection);
            }

            return true;
        }

        private static void AddConnectionToConnectionCollection(Connection connection, bool isMainGroup)
        {
            if (isMainGroup)
            {
                AddConnectionToConnectionCollection(connection);
            }
        }

        private static void ClearOldDataSource(bool clearConnections)
        {
            if (clearConnections)
            {
                Clear(false);
            }
        }

        private static void BeginLoadConnectionCache(bool logEvent)
        {
            Clear(logEvent);
        }

        private static bool IsCloudDataSource(BaseConnectionDataSource dataSource)
        {
            switch (dataSource.DataSourceType)
            {
                case DataSourceType.DaldevelOnlineDrive:
                case DataSourceType.RDMOnline:
                case DataSourceType.Ftp:
                case DataSourceType.SFTP:
                case DataSourceType.WebDavFile:
                case DataSourceType.DropBox:
                case DataSourceType.S3:
                case DataSourceType.GoogleDrive:
                    return true;
            }

            return dataSource.DataSourceCategory == DataSourceCategory.Cloud;
        }

        private static bool IsLocalFileDataSource(BaseConnectionDataSource dataSource)
        {
            return dataSource.DataSourceType == DataSourceType.Xml || dataSource.DataSourceType == DataSourceType.File || dataSource.DataSourceType == DataSourceType.SQLite;
        }

        private static string GetAssemblyVersion()
        {
            return typeof(ConnectionManager).Assembly.GetName().Version.ToString();
        }

        private static void cleanUpOldCacheFile()
        {
        }

        private static Connection[] AttachCachedRecordings(Connection[] connections, bool isOffline)
        {
            return connections;
        }

        private static Connection[] FilterByRepositoryPermission(Connection[] connections)
        {
            if (connections == null || !RepositoryManager.IsSupported)
            {
                return connections;
            }

            return connections.Where(c => RepositoryManager.HasAccessToRepository(c.RepositoryID)).ToArray();
        }

        // The entries edited offline, read before the data source was loaded again online, are synced to it.
        private static void ApplyOfflineChangesToDataSourceEntries(List<OfflineChange> changes)
        {
            if (changes != null && changes.Count > 0)
            {
                OfflineManager.SaveOfflineChangesToOffline(changes, true);
            }
        }

        private static void RefreshTemplateCache()
        {
            TemplateManager.SharedTemplates.Clear();
            foreach (var template in _loadedEntries.GetConnections().Where(c => c.SharedTemplate))
            {
                TemplateManager.AddSharedTemplate(template, false);
            }
        }

        private static void UpdateDataSourceStatus(BaseConnectionDataSource dataSource, bool isOffline)
        {
            // the desktop's status bar; the phone's screens read IsReady and OfflineManager.IsOffline when they draw
        }

        private static void RunStartupTasks()
        {
        }

        private static bool CanLoadDataSource()
        {
            return !DataSourceManager.IsLocked;
        }

        private static void ConnectDataSource(BaseConnectionDataSource dataSource)
        {
            CheckDataSource(dataSource);
            SetDataSourceConfigToFile(dataSource);
        }

        private static bool ValidateDataSource(BaseConnectionDataSource dataSource)
        {
            return dataSource != null && CheckDataSourceAllowedToConnect(dataSource);
        }

        private static bool CheckSQLiteDatabase(BaseConnectionDataSource dataSource)
        {
            return true;
        }

        private static void RestoreConnectionActions(BaseConnectionDataSource dataSource, Connection[] connections)
        {
        }

        private static void AddDataSourceBackground(BaseConnectionDataSource dataSource)
        {
        }

        private static void ApplyDataSourceToRoles(BaseConnectionDataSource dataSource)
        {
        }

        private static void ButtonBackupSignificantVariables()
        {
        }

        private static void EndOperation()
        {
            InvokeConnectionChanged();
        }

        private static void LogSaveConnection(BaseConnectionDataSource dataSource, Connection connection)
        {
            LogManager.LogDebug($"Save {connection.Name} ({connection.ID}) to {dataSource?.Name}", DebugLevel.Information, false);
        }

        private static bool PopulatePermissionChanged(Connection connection, Connection oldConnection)
        {
            return oldConnection != null && PermissionStampHasChanged(oldConnection, connection);
        }

        private static void SaveConnectionOffline(BaseConnectionDataSource dataSource, Connection connection, bool refreshTree)
        {
            RefreshMissingGroups(dataSource, connection, refreshTree);
        }

        private static Connection[] RebuildConnectionFromCache(Connection[] connections, bool rebuild)
        {
            return connections;
        }

        private static Connection[] RebuildTree(Connection[] connections, bool isOffline)
        {
            // the desktop's tree view; the phone makes its folders from the entries' groups when it shows them (FindConnectionGroup)
            return connections;
        }

        private static object SortConnectionByDataSource(Connection connection)
        {
            return connection.DataSourceID;
        }

        private static Connection[] NeedCreateVaultFile(Connection[] connections, bool create)
        {
            return connections;
        }

        private static bool LoadFromCache(BaseConnectionDataSource dataSource)
        {
            return IsSameDataSource(dataSource) && _loadedEntries.Count > 0;
        }

        private static Connection[] DispatchGroups(Connection[] connections)
        {
            // the desktop's tree view; MergeTemplate puts an entry of several folders in each of them
            return connections;
        }

        private static Connection[] SetPathToConnectionName(Connection[] connections)
        {
            return connections;
        }

        private static Connection[] ProcessMultiGroups(IEnumerable<Connection> connections)
        {
            return connections.ToArray();
        }

        private static void HideChildConnections(Connection group, List<Connection> connections, bool remove)
        {
            var prefix = group.GroupMain + "\\";
            connections.RemoveAll(c => c.GroupMain.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
        }

        private static void HideChildConnections(Connection group, ConnectionBag connections, bool remove)
        {
            var prefix = group.GroupMain + "\\";
            connections.RemoveAll(c => c.GroupMain.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
        }

        private static void FetchConnections(Connection connection)
        {
            RefreshConnections(connection);
        }

        private static bool CanMergeTemplates(Connection template, Connection other)
        {
            return template.ConnectionType == other.ConnectionType;
        }

        private static void SaveFile(BaseConnectionDataSource dataSource, bool force)
        {
            dataSource.RestoreConnections(_loadedEntries.ToArray());
        }

        private static Connection FindPrimitiveJumpConnection(Connection connection)
        {
            var jump = connection;
            var visited = new HashSet<Connection> { connection };
            while (jump != null && jump.IsJump)
            {
                var next = FindConnection(jump.Jump.ConnectionID);
                if (next == null || next == jump || !visited.Add(next))
                {
                    break;
                }

                jump = next;
            }

            return jump == connection ? FindConnection(connection.Jump.ConnectionID) : jump;
        }

        private static string DetectDomainForHostName(string host)
        {
            var index = host?.IndexOf('.') ?? -1;
            return index > 0 ? host.Substring(index + 1) : string.Empty;
        }

        private static string GetIsOpenOnAndroidMessage(Connection connection)
        {
            return null;
        }

        private static bool IsOpenWithCredentialsMode(OpenConnectionMode mode)
        {
            return mode == OpenConnectionMode.OpenWithCredentials || mode == OpenConnectionMode.OpenEmbeddedWithCredentials || mode == OpenConnectionMode.OpenExternalWithCredentials;
        }

        private static bool ValidateBeforeConnect(Connection connection)
        {
            return !string.IsNullOrEmpty(connection.Host) || !connection.IsSession;
        }

        private static Connection[] OpenConnectionAs(Connection[] connections)
        {
            return connections;
        }

        private static bool PrepareGatewayAndAlternateAddress(Connection connection)
        {
            PingGateway(connection);
            return CheckForAlternateHosts(connection);
        }

        private static void ApplyPuttyCredentialModePassword(Connection connection)
        {
            // PuTTY's password mode is the desktop's external PuTTY; the phone opens SSH itself
        }

        private static void ApplyVPNHostSubstitution(Connection connection)
        {
            // nothing before the VPN opens: VPNManager.OpenVPN puts the VPN's dynamic port in the entry
        }

        private static void ApplyEnvironmentVariables(Connection connection)
        {
            connection.Host = Environment.ExpandEnvironmentVariables(connection.Host ?? string.Empty);
        }

        private static void ApplyMacroSubstitution(Connection connection)
        {
            connection.Host = VariableManager.ReplaceVariables(connection.Host, false, false, connection);
            connection.HostUserName = VariableManager.ReplaceVariables(connection.HostUserName, false, false, connection);
            connection.HostDomain = VariableManager.ReplaceVariables(connection.HostDomain, false, false, connection);
        }

        private static void ApplyConnectionOverride(Connection connection)
        {
            // the override's credentials are applied to the opened copy only (Prepare)
            OverrideManager.ApplyConnectionOverride(connection, OverrideMode.LocalThenGlobal, false);
        }

        private static Connection SelectConnection(Connection connection, bool prompt, bool resolve)
        {
            return Prepare(connection, true, false, false, true, true, resolve ? CredentialResolveMode.FullResolve : CredentialResolveMode.NoPromptNoResolveVariables);
        }

        private static bool TryOpenIPSecVPN(Connection connection, ref VpnResult vpnResult)
        {
            vpnResult = VPNManager.OpenVPN(connection);
            return vpnResult != null && vpnResult.Opened;
        }

        #endregion

        #region Overloads

        private static void RegisterSessionEvent(Connection connection)
        {
            RegisterSessionEvent(_sessionEvents, connection.ID.ToString(), connection);
        }

        private static bool ConnectVpnForConnection(Connection connection)
        {
            VpnResult vpnResult = null;
            return ConnectVpnForConnection(connection, ref vpnResult);
        }

        private static Connection[] SetPopertieConnectionSourceInParameters(Connection[] connections, bool applyToChildren)
        {
            return SetPopertieConnectionSourceInParameters(connections);
        }

        private static bool ConnectionListChanged(Connection connection, List<Connection> connections, bool force)
        {
            return force || !connections.Contains(connection);
        }

        private static void AddConnection(Connection connection, bool allowMigration, bool isNew)
        {
            if (isNew)
            {
                AddConnectionToCache(connection, allowMigration);
            }
            else
            {
                var parent = _loadedEntries.List.FirstOrDefault(c => c.ID == connection.ID);
                parent?.AddChild(connection);
            }
        }

        #endregion
    }
}
