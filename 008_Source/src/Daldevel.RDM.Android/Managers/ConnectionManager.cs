/*
 * Keeps the in-memory set of connections for a static manager and loads that set from a data
 * source's offline file. ConnectionBag wraps a list and lazily builds an array snapshot and a
 * lookup of group entries. Each change to the bag marks it as needing a sort, which drops both
 * cached views so the next read rebuilds them. Load first records the data source settings from
 * the offline file, then tries the cache, and reads the offline file only when the cache is
 * skipped or fails and offline use is allowed. Entries read from the file are split between the
 * loaded entries and the shared templates, and the root entry becomes the current root.
 */
using Android.Content;
using AndroidApp = Android.App;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Server.ApiWrapper;
using Daldevel.Utils;
using Daldevel.Utils.Android;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        internal partial class ConnectionBag
        {
            /// <summary>
            /// Snapshot returned by ToArray; null means it must be rebuilt from List.
            /// </summary>
            private Connection[] _connectionArray;
            /// <summary>
            /// Cached lookup behind GroupDictionary; null means it is rebuilt on the next read.
            /// </summary>
            private Dictionary<string, Connection> _dictionaryByPath;

            protected internal List<Connection> List { get; } = new List<Connection>();
            public int Count => this.List.Count;

            private bool IsSorted { get; set; }

            /// <summary>
            /// Setting true drops both caches; setting false only marks the bag sorted and leaves
            /// the caches alone, which is why Sort clears the array itself.
            /// </summary>
            internal bool NeedSort
            {
                get { return !IsSorted; }
                private set
                {
                    if (value)
                    {
                        _connectionArray = null;
                        _dictionaryByPath = null;
                    }

                    IsSorted = !value;
                }
            }

            public Dictionary<string, Connection> GroupDictionary
            {
                get
                {
                    if (_dictionaryByPath == null)
                    {
                        try
                        {
                            // Only group-type entries are kept, keyed by GroupMain. When two
                            // groups share a GroupMain, the one earlier in list order wins.
                            _dictionaryByPath = List.Where(x => x.ConnectionType == ConnectionType.Group)
                                .ToList()
                                .GroupBy(x => x.GroupMain, x => x)
                                .ToDictionary(c => c.Key, c => c.FirstOrDefault());
                        }
                        catch (Exception)
                        {
                            // If the first build throws, this retries on a copy of the whole list
                            // taken before filtering.
                            _dictionaryByPath = List.ToList()
                                .Where(x => x.ConnectionType == ConnectionType.Group)
                                .GroupBy(x => x.GroupMain, x => x)
                                .ToDictionary(c => c.Key, c => c.FirstOrDefault());
                        }
                    }

                    return _dictionaryByPath;
                }
            }

            public void Add(Connection c)
            {
                if (c == null) return;
                List.Add(c);
                NeedSort = true;
            }

            public void AddRange(Connection[] c)
            {
                // A null or empty array leaves the bag untouched, so its sort state and caches are
                // kept.
                if (c == null || c.Length == 0) return;
                List.AddRange(c);
                NeedSort = true;
            }

            public void Clear()
            {
                List.Clear();
                NeedSort = true;
            }

            /// <summary>
            /// The list itself is not changed; this only makes the next Sort run and the caches
            /// rebuild.
            /// </summary>
            public void UpdateConnectionTime()
            {
                NeedSort = true;
            }

            public void Remove(Connection c)
            {
                if (c == null) return;
                List.Remove(c);
                NeedSort = true;
            }

            public void RemoveAll(Predicate<Connection> match)
            {
                // The bag is marked unsorted even when the predicate matched nothing.
                List.RemoveAll(match);
                NeedSort = true;
            }

            public void Sort(bool force = false)
            {
                // An empty list skips sorting and does not change the sort flag.
                if (List.Count == 0)
                {
                    ResetDictionary();
                    return;
                }

                // An already sorted bag is skipped unless force is set. A forced sort rebuilds the
                // array but keeps any group lookup built earlier.
                if (IsSorted && !force) return;

                SortConnections(List);

                // After sorting
                _connectionArray = null;
                this.NeedSort = false;
            }

            /// <summary>
            /// Returns the same array instance until the next change or sort, so callers share one
            /// snapshot and later additions do not appear in it.
            /// </summary>
            public Connection[] ToArray()
            {
                if (_connectionArray == null)
                {
                    _connectionArray = List.ToArray();
                }

                return _connectionArray;
            }
        }

        #region Load

        /// <summary>
        /// Returns true when the cache answered, when a data source without offline support has no
        /// file, or when offline use is not allowed. It returns false only when the file's entries
        /// contain no root.
        /// </summary>
        private static bool Load(BaseConnectionDataSource ds, bool reload = false)
        {
            SetDataSourceConfigToOfflineFile(ds); // DataSourceSettings populated here

            if (!reload)
            {
                if (LoadFromCache(ds)) return true;
            }

            // A missing file ends the load only for data sources without offline support;
            // otherwise execution continues to the offline check.
            if (!File.Exists(OfflineManager.GetOfflineFileName(ds)))
            {
                if (!ds.SupportOfflineMode)
                {
                    return true;
                }
            }

            if (!OfflineManager.AllowOffline(OfflineMode.offline)) return true;

            using (DebugStopwatchManager.Create("Load Sessions from Offline File", true, ProfilerLevel.Critical))
            {
                ProfileManager.LogDebug("Offline Engine: " + OptionManager.Options.OfflineEngineType, ProfilerLevel.Critical);

                var lstConnections = OfflineManager.PreloadConnections(ds).ToList();
                // MultiRDPConnection entries are kept out of the loaded entries and become shared
                // templates below.
                var conList = lstConnections.Where(x => x.ConnectionType != ConnectionType.MultiRDPConnection).Select(c => c).ToArray();

                // A reload replaces the loaded entries, while a first load appends to whatever is
                // already there.
                if (reload)
                {
                    _loadedEntries.Clear();
                }

                _loadedEntries.AddRange(NeedCreateVaultFile(conList, true));

                TemplateManager.SharedTemplates.Clear();
                TemplateManager.SharedTemplates.AddRange(lstConnections.Where(x => x.ConnectionType == ConnectionType.MultiRDPConnection));

                LogManager.LogDebug(DebugStopwatchManager.IndentMessage($"Session Count: {_loadedEntries.Count}"), DebugLevel.Release);

                if (ds.CachingEnabled)
                {
                    LogManager.LogDebug(DebugStopwatchManager.IndentMessage($"Cache version: {ds.ConnectionCacheVersion.ByteArrayToHexString()}"), DebugLevel.Release);
                }

                // The root search covers all preloaded entries, templates included. If there is no
                // root, the method returns false after the entries and templates have already been
                // updated.
                var root = lstConnections.FirstOrDefault(x => x.IsRoot);

                if (root == null) return false;
                RootConnectionManager.RootConnection = root;
            }

            return true;
        }

        /// <summary>
        /// Logs the offline mode and the caching type, plus the cache version as hex only when
        /// caching is enabled.
        /// </summary>
        private static void LogDataSourceCachingInformation(BaseConnectionDataSource ds)
        {
            LogManager.LogDebug(DebugStopwatchManager.IndentMessage($"Session Caching Allowed: {OfflineManager.OfflineMode}"), DebugLevel.Release);
            LogManager.LogDebug(DebugStopwatchManager.IndentMessage($"Session Caching State: {ds.SessionCachingType}"), DebugLevel.Release);

            if (ds.CachingEnabled)
            {
                LogManager.LogDebug(DebugStopwatchManager.IndentMessage($"Cache version: {ds.ConnectionCacheVersion.ByteArrayToHexString()}"), DebugLevel.Release);
            }
        }

        /// <summary>
        /// DataSourceSettings is assigned before the policies are checked, so a refusal throws
        /// UserCancelConnectionException with the new settings already in place.
        /// </summary>
        private static void SetDataSourceConfigToFile(BaseConnectionDataSource ds)
        {
            if (ds == null) // Able to use the config if no datasource selected
            {
                DataSourceSettings = null;
                return;
            }

            using (DebugStopwatchManager.Create("Set Datasource Config", true, ProfilerLevel.Critical))
            {
                DataSourceSettings = ds.GetDataSourceSettings();
            }

            if (!DataSourceManager.ApplyPolicies(DataSourceSettings))
            {
                throw new UserCancelConnectionException();
            }
        }

        /// <summary>
        /// Handles null the same way as SetDataSourceConfigToFile, but reads the settings through
        /// OfflineManager and applies no policies.
        /// </summary>
        private static void SetDataSourceConfigToOfflineFile(BaseConnectionDataSource ds)
        {
            if (ds == null) // Able to use the config if no datasource selected
            {
                DataSourceSettings = null;
                return;
            }

            DataSourceSettings = OfflineManager.GetDataSourceSettings(ds);
        }

        #endregion
    }
}
