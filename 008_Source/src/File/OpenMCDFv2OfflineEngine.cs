/*
 * Keeps an offline cache of connections in one compound file with two streams. The "Connections"
 * stream holds every connection serialized as one string, compressed and encrypted as a single
 * blob; the "Metas" stream holds a serialized Meta whose fields are each encrypted. Connections
 * live in memory in a dictionary keyed by ID, and every write re-serializes the whole dictionary,
 * saves Meta and commits, except in batch mode, where commits wait for DoSaveBatch.
 * GetCompoundFile opens or reopens the file and loads Meta from it, and one lock object guards the
 * shared handle. The connections blob is encrypted with Meta.Key, and that key is itself encrypted
 * with the offline password, so Meta must be loaded before connections can be read or written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using OpenMcdf;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services.Managers.SystemManager;
using Daldevel.RemoteDesktopManager.StringResources;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class OpenMCDFv2OfflineEngine : BaseOfflineEngine
    {
        /// <summary>
        /// Name of the root-storage stream holding the encrypted blob of all connections.
        /// </summary>
        public const string CONNECTIONS = "Connections";
        /// <summary>
        /// Passed to every CompoundFile created or opened here, so new and reopened files share the
        /// same settings.
        /// </summary>
        const CFSConfiguration StreamConfiguration = CFSConfiguration.SectorRecycle | CFSConfiguration.EraseFreeSectors;
        /// <summary>
        /// Used only when CreateNewCompoundFile writes a new empty file.
        /// </summary>
        const CFSVersion FileVersion = CFSVersion.Ver_4;
        const bool AcceptMissingNames = true;
        /// <summary>
        /// Applied before encryption on write and after decryption on read; changing it makes
        /// existing files unreadable.
        /// </summary>
        const CompressionUtilsMode COMPRESSION_MODE = CompressionUtilsMode.gzip;
        const bool UsePasswordForKeyDecryption = true;

        /// <summary>
        /// Name of the stream holding the serialized Meta; nameof gives the value "Metas".
        /// </summary>
        private const string Metas = nameof(Metas);

        /// <summary>
        /// Any means "reuse whatever handle is open"; a fresh open requested as Any is recorded as
        /// Read.
        /// </summary>
        private enum OpenMode { Any, Read, Read_Write }
        /// <summary>
        /// The single open handle, null when closed; replaced by GetCompoundFile whenever the path
        /// or mode changes.
        /// </summary>
        private CompoundFile compoundFile;
        /// <summary>
        /// In-memory copy of the cache and the source for every write, since saves serialize all of
        /// its values.
        /// </summary>
        private Dictionary<Guid, Connection> connections;
        /// <summary>
        /// Mode of the current handle, compared by GetCompoundFile to decide whether it can be
        /// reused.
        /// </summary>
        private OpenMode mode;
        /// <summary>
        /// Path actually opened, which can differ from the base name after GetAlternatePath.
        /// </summary>
        private string compoundFileName;
        /// <summary>
        /// Null means "not loaded"; cleared when a different file is opened or on unload, then
        /// rebuilt by LoadMetaData.
        /// </summary>
        private Meta meta;
        public OpenMCDFv2OfflineEngine(BaseConnectionDataSource dataSource) : base(dataSource)
        {
            connections = new Dictionary<Guid, Connection>();
        }
        /// <summary>
        /// Monitor locks are re-entrant, so methods holding this lock can call GetCompoundFile and
        /// SaveMeta, which lock it again.
        /// </summary>
        readonly object lockObject = new object();
        public override string ConnectionString => this.OfflineFileName;

        /// <summary>
        /// Loads connections if needed, then reports true when any connection carries an action
        /// other than None.
        /// </summary>
        public override bool HasOfflineSessionChanges
        {
            get
            {
                using (DebugStopwatchManager.Create())
                {
                    lock (lockObject)
                    {
                        this.EnsureLoaded();
                        return connections.Values.Any(c => c.OfflineAction != OfflineAction.None);
                    }
                }
            }
        }

        /// <summary>
        /// The opened path wins once set; otherwise the base name has its extension swapped, e.g.
        /// "cache.db" becomes "cache.omcdf". A null or empty base name is returned unchanged.
        /// </summary>
        public override string OfflineFileName
        {
            get
            {
                if (!String.IsNullOrEmpty(compoundFileName))
                    return this.compoundFileName;

                var baseOffline = base.OfflineFileName;

                if (string.IsNullOrEmpty(baseOffline))
                    return baseOffline;

                return Path.ChangeExtension(baseOffline, ".omcdf");
            }
        }

        /// <summary>
        /// Set once connections have been read from or saved to the file; while true, loads return
        /// the dictionary instead of rereading.
        /// </summary>
        private bool loaded { get; set; } = false;

        /// <summary>
        /// In batch mode the change goes only into the dictionary and nothing is written. Otherwise
        /// the whole connections stream is rewritten and committed. Any exception is logged at
        /// debug level and swallowed, so the caller gets no sign of a failed write.
        /// </summary>
        public override void AddOrUpdate(Connection connection, OfflineAction? offlineAction, string originalData)
        {
            lock (lockObject)
            {
                try
                {
                    if (this.IsBatchMode)
                    {
                        AddOrUpdateInternal(connection, offlineAction, originalData, null);
                        return;
                    }

                    // Read_Write may close a read-only handle and reopen it for update.
                    var compoundFile = this.GetCompoundFile(OpenMode.Read_Write);
                    var stream = GetOrCreateStream(CONNECTIONS, compoundFile.RootStorage);
                    AddOrUpdateInternal(connection, offlineAction, originalData, stream);

                    // Commits the stream data written by SaveConnections; SaveMeta also commits
                    // the Metas stream when not in batch mode.
                    compoundFile.Commit();
                }
                catch (System.Exception ex)
                {
                    LogManager.LogDebug(ex);
                }
            }
        }



        /// <summary>
        /// Overwrites the original data even with null, but changes the action only when one is
        /// given.
        /// </summary>
        private void AddOrUpdateInternal(Connection connection, OfflineAction? offlineAction, string originalData, CFStream stream)
        {
            connection.OfflineOriginalData = originalData;

            if (offlineAction.HasValue)
                connection.OfflineAction = offlineAction.Value;

            AddOrUpdateInternal(connection, stream);
        }

        /// <summary>
        /// Acts only when a file has been opened this session and still exists. On an IOException
        /// during copy or delete, such as a file still in use, later opens are redirected to an
        /// alternate path.
        /// </summary>
        public override void ClearOfflineFile(bool saveChanges)
        {
            // Read before the lock is taken; OfflineUnloaded does not clear it, so the path stays
            // known for the delete.
            string offlineFileName = this.compoundFileName;

            lock (lockObject)
            {
                if (!String.IsNullOrEmpty(offlineFileName))
                {
                    if (File.Exists(offlineFileName))
                    {
                        // Must be computed before OfflineUnloaded clears the dictionary, or there
                        // would be no changes to detect.
                        bool saveAsHistory = saveChanges && IsConnectionModified();

                        // Closes the handle so the file can be copied and deleted.
                        OfflineUnloaded();

                        try
                        {
                            TryToKeepHistory(saveAsHistory, offlineFileName);

                            if (!string.IsNullOrEmpty(offlineFileName))
                                File.Delete(offlineFileName);
                        }
                        catch (IOException ex)
                        {
                            LogManager.LogDebug(ex);
                            // The next GetCompoundFile then opens a new file rather than the one
                            // that could not be deleted.
                            this.compoundFileName = GetAlternatePath(this.compoundFileName);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Adds copies of all given connections to memory, then, outside batch mode, writes the
        /// dictionary once and commits, so one write covers the whole list. Exceptions are not
        /// caught here.
        /// </summary>
        public override void DoAdd(List<Connection> list)
        {
            lock (lockObject)
            {
                using (var w = DebugStopwatchManager.Create())
                {
                    // AddInternal passes a null stream, so nothing is written per item.
                    list.ForEach(AddInternal);
                }

                if (this.IsBatchMode)
                    return;

                var compoundFile = this.GetCompoundFile(OpenMode.Read_Write);
                var stream = GetOrCreateStream(CONNECTIONS, compoundFile.RootStorage);

                SaveConnections(stream);

                compoundFile.Commit();
            }
        }


        /// <summary>
        /// Returns null when no expiration has been stored.
        /// </summary>
        public override DateTime? DoGetExpiration()
        {
            this.LoadMetaData();//Ensure is Loaded
            return this.meta.Expiration;
        }

        /// <summary>
        /// Looks only in the current dictionary and does not load from the file; an unknown ID
        /// gives null. Stored original data wins; otherwise the current in-memory connection is
        /// serialized.
        /// </summary>
        public override string DoGetOriginalData(Connection connection)
        {
            if (!connections.ContainsKey(connection.ID))
                return null;

            var conn = connections[connection.ID];

            if (conn == null)
                return null;

            if (!String.IsNullOrEmpty(conn.OfflineOriginalData))
                return conn.OfflineOriginalData;

            return this.SerializeConnection(conn);
        }

        /// <summary>
        /// Maps each property name to a Meta property that is decrypted with Meta.Key on every
        /// read. Unknown names return null, and an empty stored value decodes to null.
        /// </summary>
        public override string DoGetProperty(string propertyName)
        {
            this.LoadMetaData();//Ensure is Loaded

            switch (propertyName)
            {
                case BaseOfflineEngine.DATASOURCE_SETTINGS:
                    return meta.DataSourceSetting;

                case BaseOfflineEngine.PRIVATE_VAULT:
                    return meta.PrivateVault;

                case BaseOfflineEngine.PRIVATE_VAULT_PATH:
                    return meta.PrivateVaultCacheID;

                case BaseOfflineEngine.PRIVATE_VAULT_ID:
                    return meta.PrivateVaultCacheIDOriginal;

                case BaseOfflineEngine.SECURITY_INFO:
                    return meta.SecurityInfo;

                case BaseOfflineEngine.USER_OVERRIDES:
                    return meta.UserOverrides;

                case BaseOfflineEngine.USER_OVERRIDES_HASH:
                    return meta.UserOverridesHash;

                case BaseOfflineEngine.USER_OVERRIDES_HASH_ORIGINAL:
                    return meta.UserOverridesHashOriginal;
                default:
                    return null;
            }
        }

        /// <summary>
        /// LoadMetaData opens the file, or creates it when missing, as a side effect.
        /// </summary>
        public override void DoInitialize(bool force = false)
        {
            this.DataSource.IsOfflineInitialized = true;

            this.LoadMetaData();
        }

        /// <summary>
        /// Returns the dictionary's values when already loaded. Otherwise, under the lock, it opens
        /// the file read-only, decrypts the connections stream with Meta.Key and copies version and
        /// cache ID from Meta. Deserialization runs outside the lock. Any exception gives an empty
        /// list and leaves loaded false, so the next call tries again.
        /// </summary>
        public override IEnumerable<Connection> DoLoadConnectionsFromOfflineFile(DebugStopwatch readFromOffline)
        {
            try
            {
                if (this.loaded)
                    return this.connections.Values.ToList();

                List<DatabaseConnectionInformation> sources = new List<DatabaseConnectionInformation>();

                List<Connection> conns;

                lock (lockObject)
                {
                    readFromOffline.Run();
                    // GetCompoundFile loads Meta in its finally block, so meta is available for
                    // the decryption below.
                    var compoundFile = this.GetCompoundFile(OpenMode.Read);
                    var stream = GetOrCreateStream(CONNECTIONS, compoundFile.RootStorage);

                    DatabaseConnectionInformation info = new DatabaseConnectionInformation();
                    info.Data = meta.ReadFromSecuredStream(stream);
                    sources.Add(info);
                    // Returns at once if meta is already loaded.
                    LoadMetaData(compoundFile);


                    this.Version = meta.Version;
                    this.CacheID = meta.CacheID;
                    readFromOffline.Pause();
                }



                // A null result from deserialization is replaced by an empty array.
                conns = (DatabaseConnectionInformation.DeserializeData(sources) ?? new Connection[0]).ToList();

                // ToDictionary throws on duplicate IDs; the catch below then returns an empty
                // list.
                this.connections = conns.ToDictionary(conn => conn.ID, conn => conn);
                this.loaded = true;
                return conns;
            }
            catch (System.Exception ex)
            {
                LogManager.LogDebug(ex);
                return new List<Connection>();
            }
        }

        /// <summary>
        /// The stream is rewritten only when the ID was present. The commit is skipped in batch
        /// mode and left to DoSaveBatch.
        /// </summary>
        public override void DoRemove(Connection connection)
        {
            lock (lockObject)
            {
                CompoundFile compoundFile = this.GetCompoundFile(OpenMode.Read_Write);
                CFStream stream = GetOrCreateStream(CONNECTIONS, compoundFile.RootStorage);
                RemoveInternal(connection, stream);
                if (!this.IsBatchMode)
                    compoundFile.Commit();
            }
        }

        /// <summary>
        /// Encrypts the value into the matching Meta field, then always saves Meta, even for an
        /// unhandled name. An unhandled name only shows an error on a development computer.
        /// </summary>
        public override void DoSetProperty(string propertyName, string value)
        {
            this.LoadMetaData();//Ensure is Loaded

            switch (propertyName)
            {
                case BaseOfflineEngine.DATASOURCE_SETTINGS:
                    meta.DataSourceSetting = value;
                    break;
                case BaseOfflineEngine.PRIVATE_VAULT:
                    meta.PrivateVault = value;
                    break;
                case BaseOfflineEngine.PRIVATE_VAULT_PATH:
                    meta.PrivateVaultCacheID = value;
                    break;
                case BaseOfflineEngine.PRIVATE_VAULT_ID:
                    meta.PrivateVaultCacheIDOriginal = value;
                    break;
                case BaseOfflineEngine.SECURITY_INFO:
                    meta.SecurityInfo = value;
                    break;
                case BaseOfflineEngine.USER_OVERRIDES:
                    meta.UserOverrides = value;
                    break;
                case BaseOfflineEngine.USER_OVERRIDES_HASH:
                    meta.UserOverridesHash = value;
                    break;
                case BaseOfflineEngine.USER_OVERRIDES_HASH_ORIGINAL:
                    meta.UserOverridesHashOriginal = value;
                    break;

                default:
                    if (SystemManager.IsDevelopmentComputer)
                        UIService.ShowErrorMessage(string.Format(StringResource.StringResourceManager.GetString("MSG_METADATA_TYPE_NOT_HANDLE"), propertyName), false);
                    break;
            }

            SaveMeta();
        }

        /// <summary>
        /// The setter encrypts the bytes with Meta.Key before SaveMeta writes the Metas stream.
        /// </summary>
        public override void DoSetVersion(byte[] rollbackVersion)
        {
            meta.Version = rollbackVersion;
            this.SaveMeta();
        }

        public override string GetDataSourceSettings()
        {
            return this.GetProperty(BaseOfflineEngine.DATASOURCE_SETTINGS);
        }



        /// <summary>
        /// Loads if needed and pairs each changed connection with its original data; any error
        /// gives an empty list.
        /// </summary>
        public override List<OfflineChange> GetOfflineEdits()
        {
            try
            {
                lock (lockObject)
                {
                    this.EnsureLoaded();
                    return connections.Values.Where(conn => conn.OfflineAction != OfflineAction.None).Select(conn => new OfflineChange { Offline = conn, OriginalXml = GetOriginalData(conn) }).ToList();
                }
            }
            catch (System.Exception ex)
            {
                LogManager.LogDebug(ex);
                return new List<OfflineChange>();
            }
        }

        /// <summary>
        /// Closes the handle and drops connections and Meta, then resets loaded so the next access
        /// rereads the file from disk.
        /// </summary>
        public override void OfflineUnloaded()
        {
            lock (lockObject)
            {
                if (compoundFile != null)
                {
                    compoundFile.Close();
                    compoundFile = null;
                }

                if (connections != null)
                    connections.Clear();

                this.meta = null;

                this.loaded = false;

                GC.Collect();
            }
        }

        /// <summary>
        /// Writes a text report line by line; a null callback does nothing. LoadMetaData may open
        /// or create the file. The connection count reflects only what is in memory, since
        /// connections are not loaded here.
        /// </summary>
        public override void PerformCacheAnalysis(Action<string> report)
        {
            if (report == null)
                return;

            report("OMCDF Cache");
            report("-----------");
            report("Path: " + this.OfflineFileName);
            report("Size: " + FileUtils.GetDisplayFileSize(FileUtils.GetFileSize(this.OfflineFileName)));
            report(Environment.NewLine);

            this.LoadMetaData();

            report("OMCDF Content");
            report("-----------");

            if (connections != null)
            {
                report("Connections: " + connections.Count);
            }
            else
            {
                report("Connections: 0");
            }

            if (this.meta == null)
            {
                report("Metadata: null");
                report("The Offline file is not normal, it should not be empty");
                report("Open and close Remote Desktop Manager to reset the Offline file");
                return;
            }

            report("Offline ID: " + this.meta.CacheID);
            report("Expiration Date: " + this.meta.Expiration);
            report("Version: " + ArrayUtils.BytesToString(this.meta.Version));
        }

        /// <summary>
        /// Writes the whole dictionary and commits. Setting loaded afterwards makes later loads use
        /// memory rather than reread the file.
        /// </summary>
        public override void SaveConnections()
        {
            lock (lockObject)
            {
                var compoundFile = this.GetCompoundFile(OpenMode.Read_Write);
                var stream = GetOrCreateStream(CONNECTIONS, compoundFile.RootStorage);
                this.SaveConnections(stream);
                compoundFile.Commit();
            }

            this.loaded = true;
        }

        /// <summary>
        /// Both password assignments keep the data key unchanged, so the connections stream and
        /// Meta fields stay readable. Because the Password setter re-encrypts KeySafe with each new
        /// password, KeySafe ends up encrypted with DataSource.OfflinePassword, the last one set.
        /// </summary>
        public override void SavePassword(string connectionString, SecureString password)
        {
            this.LoadMetaData();//Make sure Meta is there
            this.meta.Password = password;
            var key = meta.Key;
            this.meta.Password = this.DataSource.OfflinePassword;
            this.meta.Key = key;
            this.SaveMeta();
        }

        /// <summary>
        /// Serializes the current data source settings into Meta through SetProperty.
        /// </summary>
        public override void UpdateDataSourceSettings()
        {
            this.SaveDataSourceSettings();
        }

        /// <summary>
        /// Does nothing until Meta has been loaded. Otherwise it stamps expiration, version, cache
        /// ID and data source settings into Meta and saves it.
        /// </summary>
        public override void UpdateOffline(DateTime expiration)
        {
            if (this.meta == null)
                return;

            this.meta.Expiration = expiration;
            this.SetVersion(this.Version);
            this.meta.CacheID = this.CacheID;
            this.SaveDataSourceSettings();
            this.SaveMeta();
        }

        /// <summary>
        /// Loads Meta if needed, then copies its cache ID to the engine.
        /// </summary>
        protected override void DoLoadCacheID()
        {
            this.LoadMetaData();//ensure is Loaded
            this.CacheID = this.meta.CacheID;
        }

        /// <summary>
        /// Loads Meta if needed, then copies its version to the engine; an empty stored version
        /// gives eight zero bytes.
        /// </summary>
        protected override void DoLoadVersion()
        {
            this.LoadMetaData();//ensure is Loaded
            this.Version = this.meta.Version;
        }



        /// <summary>
        /// In batch mode, stream writes and SaveMeta skip their commits; this one commit makes the
        /// pending changes durable.
        /// </summary>
        protected override void DoSaveBatch()
        {
            lock (lockObject)
            {
                var compoundFile = this.GetCompoundFile(OpenMode.Read_Write);
                compoundFile.Commit();
            }
        }

        /// <summary>
        /// Reuses the open handle when the path is the same and the mode matches or Any is
        /// requested. Otherwise it closes the handle and opens the file, creating it if missing. An
        /// IOException moves to an alternate path. Any other open failure deletes and recreates the
        /// file and opens it for update. The finally block loads Meta from the new handle.
        /// </summary>
        private CompoundFile GetCompoundFile(OpenMode openMode = OpenMode.Any)
        {
            lock (lockObject)
            {
                string fileName = this.OfflineFileName;
                bool sameFile = this.compoundFile != null && this.compoundFileName == fileName;
                // E.g. a Read_Write handle serves a request for Any, but a Read handle asked for
                // Read_Write is closed and reopened for update.
                bool sameMode = this.mode == openMode || openMode == OpenMode.Any;

                if (sameFile && sameMode)
                    return this.compoundFile;

                try
                {
                    if (this.compoundFile != null)
                    {
                        this.compoundFile.Close();
                        this.compoundFile = null;
                    }

                    // Meta belongs to one file; a different path must not keep the old file's key
                    // and fields.
                    if (!sameFile)
                        this.meta = null;

                    while (true)
                    {
                        this.compoundFileName = fileName;
                        this.mode = openMode == OpenMode.Any ? OpenMode.Read : openMode;

                        // CreateNewCompoundFile also sets a fresh Meta, so the LoadMetaData call
                        // in finally returns at once for a new file.
                        if (!File.Exists(fileName))
                            CreateNewCompoundFile(fileName);

                        try
                        {
                            this.compoundFile = new CompoundFile(fileName, this.mode == OpenMode.Read ? CFSUpdateMode.ReadOnly : CFSUpdateMode.Update, StreamConfiguration);
                            return this.compoundFile;
                        }
                        catch (IOException)
                        {
                            // E.g. a sharing violation; the loop retries at the alternate path.
                            fileName = GetAlternatePath(fileName);
                        }
                        catch
                        {
                            // Any other failure is treated as an unreadable file, which is deleted
                            // and recreated empty.
                            try
                            {
                                File.Delete(fileName);
                            }
                            catch (IOException)
                            {
                                fileName = GetAlternatePath(fileName);
                                // Deletion failed, so the loop retries at an alternate path.
                                continue;
                            }

                            CreateNewCompoundFile(fileName);
                            break;
                        }
                    }

                    // Reached only after the break, for the recreated file.
                    this.compoundFile = new CompoundFile(fileName, CFSUpdateMode.Update, StreamConfiguration);
                    return this.compoundFile;
                }
                finally
                {
                    // Does nothing when meta is already set, e.g. right after a file was created.
                    if (this.compoundFile != null)
                        LoadMetaData(this.compoundFile);
                }
            }
        }

        /// <summary>
        /// Saves an empty compound file to disk and closes it, leaving the handle null for the
        /// caller to reopen. The fresh Meta has no KeySafe yet, so its first Key read generates a
        /// new random key.
        /// </summary>
        private void CreateNewCompoundFile(string file)
        {
            lock (lockObject)
            {
                this.compoundFile = new CompoundFile(FileVersion, StreamConfiguration);
                this.compoundFile.Save(file);
                this.compoundFile.Close();
                this.compoundFile = null;
                this.meta = new Meta(this.DataSource.OfflinePassword);
            }
        }

        /// <summary>
        /// Triggers a load of connections only when none has happened; the returned list is not
        /// needed.
        /// </summary>
        public override void EnsureLoaded()
        {
            if (this.loaded)
                return;

            var conns = this.LoadConnectionsFromOfflineFile();
        }

        /// <summary>
        /// Loads Meta once. GetCompoundFile calls this method from its finally block, so meta may
        /// already be set when it returns; the second check avoids loading twice. A deserialization
        /// failure is logged and replaced by an empty Meta, whose first Key read generates a new
        /// key. The offline password is attached after every load.
        /// </summary>
        private void LoadMetaData(CompoundFile compoundFile = null)
        {
            if (this.meta != null)
                return;

            compoundFile = compoundFile ?? this.GetCompoundFile();

            if (this.meta != null)
                return;

            var compoundItem = GetOrCreateStream(Metas, compoundFile.RootStorage);

            if (compoundItem == null)
                return;

            try
            {
                this.meta = SerializationUtils.LoadObjectFromBytes<Meta>(compoundItem.GetData(), true);
            }
            catch (System.Exception ex)
            {
                LogManager.LogSilentError(ex);
                this.meta = new Meta();
            }

            this.meta.Password = this.DataSource.OfflinePassword;
        }

        /// <summary>
        /// Copies the file to a timestamped sibling when asked. Path.ChangeExtension adds a dot, so
        /// "cache.omcdf" becomes "cache._&lt;yyyyMMdd_HHmmss&gt;_old.omcdf". Any exception gives
        /// false.
        /// </summary>
        private bool TryToKeepHistory(bool saveAsHistory, string sourcePath)
        {
            if (!saveAsHistory)
                return false;

            try
            {
                var ext = Path.GetExtension(sourcePath);
                var newFile = Path.ChangeExtension(sourcePath, string.Format("_{0}_old{1}", DateTime.Now.ToString("yyyyMMdd_HHmmss"), ext));
                return FileUtils.CopyFiles(sourcePath, newFile);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// An error while loading counts as "no changes", so no history copy is made.
        /// </summary>
        private bool IsConnectionModified()
        {
            try
            {
                return HasOfflineSessionChanges;
            }
            catch
            {
                return false;
            }
        }



        /// <summary>
        /// Looks the stream up by name and adds an empty one when it is absent.
        /// </summary>
        private static CFStream GetOrCreateStream(string streamName, CFStorage storage)
        {
            var stream = storage.TryGetStream(streamName);
            if (stream == null)
                stream = storage.AddStream(streamName);

            return stream;
        }


        /// <summary>
        /// Stores a copy, so later edits to the caller's object do not reach the cache, and clears
        /// its original data.
        /// </summary>
        private void AddInternal(Connection conn)
        {
            this.AddOrUpdateInternal(conn.Copy(), conn.OfflineAction, null, null);
        }

        /// <summary>
        /// Rewrites the stream only when an entry was actually removed and a stream was given.
        /// </summary>
        private void RemoveInternal(Connection connection, CFStream stream)
        {
            if (connections.Remove(connection.ID) && stream != null)
                this.SaveConnections(stream);
        }

        /// <summary>
        /// Does nothing while Meta is not loaded. Otherwise all connections are serialized as one
        /// string, compressed and encrypted with Meta.Key, and they replace the whole stream
        /// content.
        /// </summary>
        private void SaveConnections(CFStream stream)
        {
            if (this.meta == null)
                return;

            if (connections == null)
                return;

            string serializedConnections = this.SerializeConnection(connections.Values.ToList());
            // With no key passed, Meta.Key is used; on a fresh Meta that read generates a random
            // key.
            var encoded = this.meta.WriteToSecuredBytes(serializedConnections);
            
            stream.SetData(encoded);
            // the key the connections are encrypted with is kept in the metas
            this.SaveMeta();
        }
        /// <summary>
        /// Uses the given handle or opens one for update, then writes the whole serialized Meta to
        /// its stream and commits unless in batch mode.
        /// </summary>
        private void SaveMeta(CompoundFile compoundFile = null)
        {
            lock (lockObject)
            {
                compoundFile = compoundFile ?? this.GetCompoundFile(OpenMode.Read_Write);
                CFStream stream = GetOrCreateStream(Metas, compoundFile.RootStorage);

                // The engine's Version replaces whatever meta.Version held before serializing.
                this.meta.Version = this.Version;
                byte[] data = SerializationUtils.SaveObjectToBytes(this.meta);
                stream.SetData(data);
                if (!this.IsBatchMode)
                    compoundFile.Commit();
            }
        }
        /// <summary>
        /// Removing first lets Dictionary.Add replace an existing ID; Add throws on a duplicate
        /// key.
        /// </summary>
        private void AddOrUpdateInternal(Connection connection, CFStream stream)
        {
            this.RemoveInternal(connection, stream);
            connections.Add(connection.ID, connection);
            if (stream != null)
                this.SaveConnections(stream);
        }

        /// <summary>
        /// Serializes the current settings to a string and stores them through SetProperty.
        /// </summary>
        private void SaveDataSourceSettings()
        {
            this.SetProperty(BaseOfflineEngine.DATASOURCE_SETTINGS, SerializationManager.SaveObjectToString(ConnectionManager.DataSourceSettings));
        }



        

        /// <summary>
        /// Each value is held only as an encrypted byte array in a *Safe property. The typed
        /// properties decrypt on read and encrypt on write with Key, and Key itself is kept in
        /// KeySafe encrypted with Password. A password change therefore re-encrypts only KeySafe.
        /// </summary>
        [Serializable]
        public class Meta
        {
            public Meta()
            {

            }
            public Meta(SecureString offlinePassword)
            {
                this.Password = offlinePassword;
            }

            /// <summary>
            /// Plain key cached after the first decryption or generation.
            /// </summary>
            private SecureString key;

            public byte[] CacheIDSafe { get; set; }
            public byte[] PrivateVaultSafe { get; set; }
            public byte[] PrivateVaultCacheIDSafe { get; set; }
            public byte[] PrivateVaultCacheIDOriginalSafe { get; set; }
            public byte[] SecurityInfoSafe { get; set; }
            public byte[] UserOverridesSafe { get; set; }
            public byte[] UserOverridesHashSafe { get; set; }
            public byte[] UserOverridesHashOriginalSafe { get; set; }
            public byte[] DataSourceSettingSafe { get; set; }
            public byte[] KeySafe { get; set; }
            public byte[] ExpirationSafe { get; set; }
            public byte[] VersionSafe { get; set; }
            /// <summary>
            /// Returns the cached key if present. An empty KeySafe makes the setter generate a GUID
            /// string key and store it encrypted with Password. Otherwise KeySafe is decrypted with
            /// Password. Assigning null also generates a new GUID key.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public SecureString Key
            {
                get
                {

                    if (!key.IsNullOrEmpty())
                        return key;

                    if (this.KeySafe.IsNullOrEmpty())
                    {
                        this.Key = null;
                        return key;
                    }

                    key = DecodeBytes(
                            ReadFromSecuredBytes(KeySafe, this.Password)
                            )
                            .ToSecureString();
                    return key;
                }
                set
                {
                    var keyString = value.FromSecureString() ?? Guid.NewGuid().ToString();
                    key = keyString.ToSecureString();
                    KeySafe = WriteToSecuredBytes(keyString, this.Password);
                }
            }

            private SecureString password;
            [System.Xml.Serialization.XmlIgnore]
            public SecureString Password
            {
                // Only Meta itself reads the password.
                private get
                {
                    return password;
                }
                // The first assignment just stores the value. Later ones carry the key over: with
                // password P0 and key K, setting P1 reads K under P0, switches to P1, then
                // reassigns K so KeySafe is encrypted with P1.
                set
                {
                    if (password.IsNullOrEmpty())
                        password = value;
                    else
                    {
                        var k = this.Key;
                        password = value;
                        this.Key = k;
                    }
                }
            }
            /// <summary>
            /// An empty CacheIDSafe gives Guid.Empty; otherwise the decrypted 16 bytes form the
            /// Guid.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public Guid CacheID
            {
                get
                {
                    if (this.CacheIDSafe.IsNullOrEmpty())
                        return Guid.Empty;

                    return new Guid(this.ReadFromSecuredBytes(this.CacheIDSafe, this.Key));
                }
                set
                {
                    this.CacheIDSafe = this.WriteToSecuredBytes(value.ToByteArray(), this.Key);
                }
            }

            /// <summary>
            /// A null or empty value is stored as an empty array and is not encrypted.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public string PrivateVault
            {
                get
                {
                    return DecodeBytes(
                            ReadFromSecuredBytes(PrivateVaultSafe, this.Key)
                            );
                }
                set
                {
                    this.PrivateVaultSafe = WriteToSecuredBytes(value, this.Key);
                }
            }

            [System.Xml.Serialization.XmlIgnore]
            public string PrivateVaultCacheID
            {
                get
                {
                    return DecodeBytes(
                            ReadFromSecuredBytes(PrivateVaultCacheIDSafe, this.Key)
                            );
                }
                set
                {
                    this.PrivateVaultCacheIDSafe = WriteToSecuredBytes(value, this.Key);
                }
            }

            [System.Xml.Serialization.XmlIgnore]
            public string PrivateVaultCacheIDOriginal
            {
                get
                {
                    return DecodeBytes(
                            ReadFromSecuredBytes(PrivateVaultCacheIDOriginalSafe, this.Key)
                            );
                }
                set
                {
                    this.PrivateVaultCacheIDOriginalSafe = WriteToSecuredBytes(value, this.Key);
                }
            }

            [System.Xml.Serialization.XmlIgnore]
            public string SecurityInfo
            {
                get
                {
                    return DecodeBytes(
                            ReadFromSecuredBytes(SecurityInfoSafe, this.Key)
                            );
                }
                set
                {
                    this.SecurityInfoSafe = WriteToSecuredBytes(value, this.Key);
                }
            }

            [System.Xml.Serialization.XmlIgnore]
            public string UserOverrides
            {
                get
                {
                    return DecodeBytes(
                            ReadFromSecuredBytes(UserOverridesSafe, this.Key)
                            );
                }
                set
                {
                    this.UserOverridesSafe = WriteToSecuredBytes(value, this.Key);
                }
            }

            [System.Xml.Serialization.XmlIgnore]
            public string UserOverridesHash
            {
                get
                {
                    return DecodeBytes(
                            ReadFromSecuredBytes(UserOverridesHashSafe, this.Key)
                            );
                }
                set
                {
                    this.UserOverridesHashSafe = WriteToSecuredBytes(value, this.Key);
                }
            }

            [System.Xml.Serialization.XmlIgnore]
            public string UserOverridesHashOriginal
            {
                get
                {
                    return DecodeBytes(
                            ReadFromSecuredBytes(UserOverridesHashOriginalSafe, this.Key)
                            );
                }
                set
                {
                    this.UserOverridesHashOriginalSafe = WriteToSecuredBytes(value, this.Key);
                }
            }

            [System.Xml.Serialization.XmlIgnore]
            public string DataSourceSetting
            {
                get
                {
                    return DecodeBytes(
                            ReadFromSecuredBytes(DataSourceSettingSafe, this.Key)
                            );
                }
                set
                {
                    this.DataSourceSettingSafe = WriteToSecuredBytes(value, this.Key);
                }
            }
            /// <summary>
            /// Stored as raw ticks and read back with FromBinary, so the DateTime kind is not kept.
            /// Setting null stores the current UTC time instead of clearing the value.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public DateTime? Expiration
            {
                get
                {
                    if (this.ExpirationSafe.IsNullOrEmpty())
                        return null;

                    return DateTime.FromBinary(BitConverter.ToInt64(
                        ReadFromSecuredBytes(ExpirationSafe, this.Key), 0));
                }
                set
                {
                    var data = BitConverter.GetBytes(value.GetValueOrDefault(DateTime.UtcNow).Ticks);
                    this.ExpirationSafe = WriteToSecuredBytes(data, this.Key);
                }
            }
            /// <summary>
            /// An empty VersionSafe reads as eight zero bytes.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public byte[] Version
            {
                get
                {
                    if (this.VersionSafe.IsNullOrEmpty())
                        return new byte[8];

                    return ReadFromSecuredBytes(this.VersionSafe, this.Key);
                }
                set
                {
                    this.VersionSafe = WriteToSecuredBytes(value, this.Key);
                }
            }


            /// <summary>
            /// Reads the whole stream, decrypts it, decompresses it and decodes it as UTF-8.
            /// </summary>
            public string ReadFromSecuredStream(CFStream stream, SecureString encryptionKey = null)
            {
                var bytes = stream.GetData();
                bytes = ReadFromSecuredBytes(bytes, encryptionKey ?? this.Key);
                return DecodeBytes(bytes);
            }

            /// <summary>
            /// Encodes the text as UTF-8; null or empty text becomes an empty array, which is
            /// stored unencrypted.
            /// </summary>
            public byte[] WriteToSecuredBytes(string value, SecureString encryptionKey = null)
            {
                var bytes = string.IsNullOrEmpty(value) ? new byte[0] : UTF8Encoding.UTF8.GetBytes(value);
                return WriteToSecuredBytes(bytes, encryptionKey ?? this.Key);
            }

            /// <summary>
            /// Undoes WriteToSecuredBytes in reverse order: decrypt first, then decompress.
            /// </summary>
            protected byte[] ReadFromSecuredBytes(byte[] bytes, SecureString encryptionKey = null)
            {
                bytes = EncryptionUtils.Decrypt(bytes, (encryptionKey ?? this.Key).FromSecureString());

                bytes = CompressionUtils.Decompress(bytes, COMPRESSION_MODE);
                return bytes;
            }
            /// <summary>
            /// Compresses first, then encrypts. Empty or null input is returned as is, without
            /// compression or encryption.
            /// </summary>
            protected byte[] WriteToSecuredBytes(byte[] bytes, SecureString encryptionKey = null)
            {
                encryptionKey = encryptionKey ?? this.Key ?? StringUtils.EmptySecureString;
                if (bytes.IsNullOrEmpty())
                    return bytes;

                bytes = CompressionUtils.CompressBytes(bytes, COMPRESSION_MODE);
                bytes = EncryptionUtils.EncryptInternal(bytes, encryptionKey.FromSecureString());
                return bytes;
            }

            /// <summary>
            /// Null or empty data decodes to null rather than an empty string.
            /// </summary>
            private static string DecodeBytes(byte[] data)
            {
                if (data.IsNullOrEmpty())
                    return null;

                return UTF8Encoding.UTF8.GetString(data);
            }
        }
    }
}
