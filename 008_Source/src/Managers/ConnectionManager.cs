/*
 * Exposes the entries held in one shared UIConnectionList as typed arrays, filtered by connection
 * type or by the session flag, alongside entry counters and readiness flags. Most typed getters
 * read _loadedEntries.Connections directly, catch any exception, log it and return an empty array,
 * so a failure looks like an empty result. Groups, Phonebooks and Sessions instead read the
 * Connections property, which first calls Lock(false) on the list unless a data source batch is
 * running. DataSourceSettings falls back to a fixed base instance until a value is assigned, and
 * each assignment re-applies security settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Content;
using IxdaZo;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System.Timers;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        public static event Action CurrentConnectionChanged;


        /// <summary>
        /// The single store that every entry getter in this class reads from; it is readonly, so
        /// callers change its contents but never replace the instance.
        /// </summary>
        static readonly UIConnectionList _loadedEntries = new UIConnectionList();

        // Before any settings are loaded (from the server or the offline file), the data source's own offline mode decides.
        static readonly DataSourceSettings _dataSourceSettingsBase = new DataSourceSettings { OfflineMode = OfflineMode.AllowAll };
        /// <summary>
        /// Stays null until a value is assigned through the DataSourceSettings setter; until then
        /// the getter hands out _dataSourceSettingsBase.
        /// </summary>
        static DataSourceSettings _dataSourceSettings;

        /// <summary>
        /// Values are WeakReference, so entries here do not keep their targets alive; a target can
        /// be collected and later read back as null.
        /// </summary>
        static readonly Dictionary<string, WeakReference> _possessingSessionList = new Dictionary<string, WeakReference>();
        static readonly object _possesingSessionLock = new object();

        static readonly System.Timers.Timer _fillBackCloudEntryTimer = new System.Timers.Timer();

        static readonly Dictionary<string, WeakReference> _reuseCloudSessionList = new Dictionary<string, WeakReference>();
        /// <summary>
        /// Keyed by data source instance with a bool per source.
        /// </summary>
        static readonly Dictionary<BaseConnectionDataSource, bool> m_dicDSAlreadyAskedForUnlock = new Dictionary<BaseConnectionDataSource, bool>();

        public static Connection[] ApplicationTools
        {
            get
            {
                try
                {
                    // ToArray makes a snapshot, so later changes to the loaded list do not show in
                    // the returned array; any exception during enumeration yields an empty array
                    // instead.
                    return _loadedEntries.Connections.Where(y => y.ConnectionType == ConnectionType.ApplicationTool).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new Connection[] { };
                }
            }
        }

        public static Connection[] Computers
        {
            get
            {
                try
                {
                    return _loadedEntries.Connections.Where(y => y.IsSession).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new Connection[] { };
                }
            }
        }

        public static Connection[] Connections
        {
            get
            {
                // While a data source batch is in progress the lock call is skipped and the
                // entries are returned as they stand; with no data source set, the lock is always
                // taken.
                if (DataSource == null || !DataSource.IsInBatch)
                {
                    _loadedEntries.Lock(false);
                }

                return _loadedEntries.GetEntries();
            }
        }

        public static Connection[] ConnectionsCache
        {
            get
            {
                try
                {
                    return _loadedEntries.GetEntries();
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                    // The retry is outside any handler, so if the second call throws too the
                    // exception reaches the caller.
                    return _loadedEntries.GetEntries(); // make a second try
                }
            }
        }

        public static Connection[] ConnectionStrings
        {
            get
            {
                try
                {
                    return _loadedEntries.Connections.Where(y => y.ConnectionType == ConnectionType.ConnectionString).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new Connection[] { };
                }
            }
        }

        public static Connection[] ConnectionWithSubConnections
        {
            get
            {
                List<Connection> connections = new List<Connection>();
                // Reads through ConnectionsCache, so no Lock call is made here, and there is no
                // handler, so exceptions from Children propagate.
                Connection[] cons = ConnectionsCache;

                connections.AddRange(cons);

                // Only one level is flattened: children are added, but children of children are
                // not. Example: three top-level entries, one of them with two children, give five
                // entries.
                foreach (Connection con in cons.Where(con => con.ContainsChildren))
                {
                    connections.AddRange(con.Children);
                }

                return connections.ToArray();
            }
        }

        public static int ContactCount { get; private set; }

        public static Connection[] Contacts
        {
            get
            {
                try
                {
                    return _loadedEntries.Connections.Where(y => y.ConnectionType == ConnectionType.Contact).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new Connection[] { };
                }
            }
        }

        public static int CredentialCount { get; private set; }

        public static Connection[] Credentials
        {
            get
            {
                try
                {
                    return _loadedEntries.Connections.Where(y => y.ConnectionType == ConnectionType.Credential).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new Connection[] { };
                }
            }
        }

        public static Connection[] CredentialsAndCredentialDataEntries
        {
            get
            {
                try
                {
                    // && binds tighter than ||, so this keeps every Credential entry plus
                    // DataEntry entries whose DataEntryType is Credentials, taken from top-level
                    // entries and their direct children.
                    return ConnectionWithSubConnections.Where(y => y.ConnectionType == ConnectionType.Credential || y.ConnectionType == ConnectionType.DataEntry && y.DataEntry.DataEntryType == DataEntryType.Credentials).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new Connection[] { };
                }
            }
        }

        public static Connection[] DataEntries
        {
            get
            {
                try
                {
                    return _loadedEntries.Connections.Where(y => y.ConnectionType == ConnectionType.DataEntry).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new Connection[] { };
                }
            }
        }

        public static int DataEntryCount { get; private set; }
        public static BaseConnectionDataSource[] DataSources { get { return OptionManager.Options.DataSources; } }

        public static DataSourceSettings DataSourceSettings
        {
            get
            {
                if (_dataSourceSettings == null)
                {
                    // Base settings use OfflineMode.AllowAll.
                    return _dataSourceSettingsBase;
                }
                return _dataSourceSettings;
            }
            private set
            {
                _dataSourceSettings = value;

                // Runs on every assignment, including null; after a null assignment the getter
                // returns the base settings again.
                SecurityManager.ApplyDataSourceSettings();
            }
        }

        public static Comparison<Connection> DefaultSort { get; set; }

        public static int DocumentCount { get; private set; }

        public static Connection[] Documents
        {
            get
            {
                try
                {
                    return _loadedEntries.Connections.Where(y => y.ConnectionType == ConnectionType.Document).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new Connection[] { };
                }
            }
        }

        /// <summary>
        /// Sum of six counters; GroupCount, ItemCount and SessionScriptToolCount are not included.
        /// Example: 4 sessions, 2 data entries and 1 credential with the rest at zero give 7.
        /// </summary>
        public static int EntryCount => SessionCount + DataEntryCount + CredentialCount + SubConnectionCount + DocumentCount + ContactCount;

        public static Connection[] ExistingSessionAsVPNs
        {
            get
            {
                var existingSessionVPNs = new List<Connection>();

                // There is no handler here, so an exception from the list or from FindConnection
                // reaches the caller.
                foreach (var connection in _loadedEntries.Connections)
                {
                    // Shared templates are skipped before their VPN settings are looked at.
                    if (connection.SharedTemplate)
                        continue;

                    // Only non-VPN entries whose VPN mode is not Standard and that name an
                    // existing session ID contribute; the VPN entries themselves are never
                    // checked.
                    if (connection.ConnectionType != ConnectionType.VPN)
                    {
                        if (connection.VPN.Mode != VPNMode.Standard)
                        {
                            if (!string.IsNullOrEmpty(connection.VPN.ExistingSessionID))
                            {
                                var existingSession = FindConnection(connection.VPN.ExistingSessionID);

                                // The IndexOf check keeps each resolved session once, so two
                                // entries pointing at the same session ID add it a single time;
                                // IDs that FindConnection cannot resolve are dropped.
                                if (existingSession != null && existingSessionVPNs.IndexOf(existingSession) == -1)
                                    existingSessionVPNs.Add(existingSession);
                            }
                        }
                    }
                }

                return existingSessionVPNs.ToArray();
            }
        }

        public static int GroupCount { get; private set; }

        public static Connection[] Groups
        {
            get
            {
                try
                {
                    // Goes through Connections, so the Lock(false) step runs first unless a batch
                    // is active.
                    return Connections.Where(y => y.ConnectionType == ConnectionType.Group).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new Connection[] { };
                }
            }
        }

        public static Dictionary<string, Connection> GroupsCached { get { return _loadedEntries.AllGroups; } }

        public static bool IsInLogOffState { get; private set; }

        public static bool IsReady { get; set; }

        /// <summary>
        /// True only when the app is not loading and the manager is either ready or in offline
        /// mode; IsReady alone is not enough while loading.
        /// </summary>
        public static bool IsReadyOrOffline => !CurrentApp.IsLoading && (IsReady || OfflineManager.IsOffline);

        public static int ItemCount { get; private set; }

        public static Connection[] MacroOrScriptOnly
        {
            get
            {
                try
                {
                    // Uses the same Macro filter as Macros, so both properties currently return
                    // the same entries.
                    return _loadedEntries.Connections.Where(y => y.ConnectionType == ConnectionType.Macro).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new Connection[] { };
                }
            }
        }

        public static Connection[] Macros
        {
            get
            {
                try
                {
                    return _loadedEntries.Connections.Where(y => y.ConnectionType == ConnectionType.Macro).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);

                    return new Connection[] { };
                }
            }
        }

        public static Connection[] Phonebooks
        {
            get
            {
                try
                {
                    // Like Groups, this reads through Connections and so takes the same locking
                    // path.
                    return Connections.Where(y => y.ConnectionType == ConnectionType.PhoneBook).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new Connection[] { };
                }
            }
        }

        public static Connection[] QuickScriptSupportedOnly
        {
            get
            {
                try
                {
                    // Returns a new empty array on every call, whatever entries are loaded.
                    return new Connection[] { };
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);

                    return new Connection[] { };
                }
            }
        }

        public static int SessionCount { get; private set; }

        public static Connection[] Sessions
        {
            get
            {
                try
                {
                    // Same IsSession filter as Computers, but read through Connections, so the
                    // Lock(false) step runs here and not there.
                    return Connections.Where(y => y.IsSession).ToArray();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new Connection[] { };
                }
            }
        }

        public static int SessionScriptToolCount { get; private set; }
    }
}
