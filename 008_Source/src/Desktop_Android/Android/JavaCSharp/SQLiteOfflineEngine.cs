/*
 * Keeps connections, named properties and cache metadata in a local SQLite file on Android so they
 * can be read while offline. Each connection is copied, serialized, encrypted with a fixed key and
 * a device-serial salt, and upserted into [_offline]; loads decrypt the rows and deserialize them
 * back. DoInitialize creates the file if it is absent, then CheckVersion replays the static list
 * of schema updates from the stored version onward. Every query goes through private wrappers that
 * choose locked or unlocked helper calls from an option, and on a SqliteException they log, empty
 * the main tables, retry once, and then delete and recreate the file. Cache version and cache id
 * are read once and remembered through cachePrepared.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using Android.OS;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;
using Mono.Data.Sqlite;

#endregion

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class SqLiteOfflineEngine : BaseOfflineEngine
    {
        /// <summary>
        /// Each entry is one schema step, and its index is the version it upgrades from.
        /// CheckVersion runs entries from the stored version up to the end, so a file at version 7
        /// runs entries 7, 8 and 9 and is then stamped 10. Entries are only ever appended;
        /// inserting or reordering would run the wrong steps on files that are already upgraded.
        /// </summary>
        static SqLiteOfflineEngine()
        {
            OfflineDatamodelUpdates.Add("ALTER TABLE [_preference] ADD [textFilter] NVARCHAR(50)");
            OfflineDatamodelUpdates.Add("ALTER TABLE [_preference] ADD [gridFilters] NVARCHAR(4000)");
            OfflineDatamodelUpdates.Add("ALTER TABLE [_preference] ADD [filterActive] BOOLEAN");
            OfflineDatamodelUpdates.Add(@"CREATE TABLE [_userTab] ( [id] INTEGER PRIMARY KEY AUTOINCREMENT, [connectionId] VARCHAR(50) UNIQUE, [name] NTEXT, [image] IMAGE, [isOpen] BOOLEAN,  [order]  INTEGER )");
            OfflineDatamodelUpdates.Add("ALTER TABLE [_preference] ADD [savedSessionTabsLayout] NTEXT");
            OfflineDatamodelUpdates.Add("CREATE INDEX [_connectionIdIndex] ON  [_offline] ([ID] ASC)");
            OfflineDatamodelUpdates.Add("ALTER TABLE [_preference] ADD [roNotificationDisplayName] NVARCHAR(255)");
            // Rows whose parent is blank after RTRIM get the zero GUID string, and other rows keep
            // their value. The next statement does the same for recentConnections in
            // [_preference].
            OfflineDatamodelUpdates.Add("UPDATE [_offline] SET parent=(CASE WHEN RTRIM(parent)='' THEN '00000000-0000-0000-0000-000000000000' ELSE parent END)");
            OfflineDatamodelUpdates.Add("UPDATE [_preference] SET recentConnections=(CASE WHEN RTRIM(recentConnections)='' THEN '00000000-0000-0000-0000-000000000000' ELSE recentConnections END)");
            OfflineDatamodelUpdates.Add(@"CREATE TABLE [_businessRules] ( [_id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, [_connectionId] VARCHAR(512) UNIQUE, [message] NTEXT )");
        }

        public SqLiteOfflineEngine(BaseConnectionDataSource dataSource) : base(dataSource)
        {
        }

        public override string ConnectionString
        {
            get
            {
                // The builder sets only the data source, and pooling and foreign-key enforcement
                // are appended as raw text. For a file "/data/offline.db" the result looks like
                // "Data Source=/data/offline.db;Pooling=True;foreign keys=true".
                var cs_val_1 = new SqliteConnectionStringBuilder { DataSource = OfflineFileName }.ConnectionString;
                return cs_val_1 + @";Pooling=True;foreign keys=true";
            }
        }

        /// <summary>
        /// Android's Build.Serial is passed as the salt to every EncryptWithSalt and
        /// DecryptWithSalt call here, so stored content is tied to the value this device reports.
        /// </summary>
        static string OfflineSeed => Build.Serial;


        /// <summary>
        /// Single-row upsert. The INSERT passes NULL for id so SQLite assigns a new rowid. Whether
        /// an older row is replaced depends on the constraints built by CreateOfflineTables. The
        /// UPDATE that follows then writes the same content, original data and action into every
        /// row with this entryId either way.
        /// </summary>
        public override void AddOrUpdate(Connection connection, OfflineAction? offlineAction, string originalData)
        {
            // Serialization works on a copy of the connection, and the encrypted text is what gets
            // stored.
            var content = EncryptionManager.EncryptWithSalt(SerializeConnection(connection.Copy()), CurrentVersionKey, OfflineSeed);

            // The ID is bound twice because the INSERT uses @entryId1 and the UPDATE uses
            // @entryId. A null offlineAction is stored as DBNull rather than as text.
            var parameters = new[]
                {
                    new SqliteParameter("entryId", connection.ID), new SqliteParameter("entryId1", connection.ID),
                    new SqliteParameter("content", content), new SqliteParameter("originalContent", originalData),
                    new SqliteParameter("offlineAction", offlineAction == null ? (object)DBNull.Value : offlineAction.ToString()),
                };
            var qs_val_1 = ConnectionString;
            var qs_val_2 = @"INSERT OR REPLACE INTO [_offline]([id], [entryId], [content], [originalContent], [offlineAction]) values(NULL,@entryId1,@content,@originalContent,@offlineAction);
UPDATE [_offline] set content=@content,[originalContent]=@originalContent,[offlineAction]=@offlineAction WHERE [entryId]=@entryId;";
            var cm_val_3 = parameters;
            ExecuteNonQueryWriteLock(qs_val_1, qs_val_2, cm_val_3);
        }

        /// <summary>
        /// Bulk version of AddOrUpdate. It returns without writing when the list is null or empty,
        /// or when the data source does not allow full offline mode. All rows go through one
        /// prepared command inside one transaction. Unlike AddOrUpdate, it does not write
        /// originalContent. A failure on any row rolls back the whole batch, and the exception is
        /// only logged, so callers are not told about it.
        /// </summary>
        public override void DoAdd(List<Connection> connections)
        {
            if (connections == null || !connections.Any())
            {
                return;
            }

            if (!DataSource.AllowOffline(OfflineMode.Full))
            {
                return;
            }

            Initialize();

            // Parameter order is relied on by index in the loop: 0 entryId, 1 entryId1, 2 content,
            // 3 offlineAction. The first item's ID is only a seed, because every value is
            // overwritten before each execute.
            var parameters = new[]
                {
                    new SqliteParameter("entryId", connections.First().ID), new SqliteParameter("entryId1", connections.First().ID),
                    new SqliteParameter("content", DbType.String), new SqliteParameter("offlineAction", string.Empty),
                };

            using (var connection = new SqliteConnection(ConnectionString))
            {
                // This starts as null so the catch can tell whether the failure happened before
                // BeginTransaction returned; in that case there is nothing to roll back.
                SqliteTransaction transaction = null;
                try
                {
                    connection.Open();
                    transaction = connection.BeginTransaction();
                    var command = new SqliteCommand(connection) { CommandText = @"INSERT OR REPLACE INTO [_offline](id, entryId, content, offlineAction) values(NULL,@entryId1,@content,@offlineAction);
UPDATE [_offline] set content=@content,offlineAction=@offlineAction where entryId=@entryId;" };

                    command.Parameters.AddRange(parameters);
                    // The helper adjusts the command before Prepare. After that, the same compiled
                    // statement is run once per connection with only the parameter values changed.
                    SQLiteHelper.PrepareDbCommand(command);
                    command.Prepare();
                    connections.ForEach(connection1 =>
                        {
                            parameters[0].Value = connection1.ID;
                            parameters[1].Value = connection1.ID;
                            parameters[2].Value = EncryptionManager.EncryptWithSalt(SerializeConnection(connection1.Copy()), CurrentVersionKey, OfflineSeed);
                            // Connections that report no offline action to serialize get a null
                            // action column.
                            parameters[3].Value = connection1.ShouldSerializeOfflineAction() ? connection1.OfflineAction.ToString() : null;

                            command.ExecuteNonQuery();
                        });

                    // The commit happens only after every connection has been written, so readers
                    // see either the whole batch or none of it.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }

                    LogManager.LogDebug(ex);
                }
            }

            // This runs after the connection is disposed, whether the batch committed or failed.
            SQLiteReleasePool();
        }

        /// <summary>
        /// The call counter is static, so it is shared by all engines in the process.
        /// </summary>
        private static int s_releasePool;
        /// <summary>
        /// Counts calls and yields the thread once every 1001 calls. The call that raises the
        /// counter to 1001 sleeps for 0 ms and resets it to 0.
        /// </summary>
        private static void SQLiteReleasePool()
        {
            s_releasePool++;
            if (s_releasePool > 1000)
            {
                Thread.Sleep(0);
                s_releasePool = 0;
            }
        }

        /// <summary>
        /// Reads every [_offline] row, decrypts each one, and deserializes the whole set in one
        /// call. A null reader or any exception gives an empty list instead of an error. The read
        /// lock is released in finally, even when the early return for a null reader is taken.
        /// </summary>
        public override IEnumerable<Connection> DoLoadConnectionsFromOfflineFile(DebugStopwatch readFromOffline)
        {
            using (var connection = new SqliteConnection(ConnectionString))
            {       
                {
                    var serializedConnection_newinsert = new List<DatabaseConnectionInformation>();
                    try
                    {
                        // Timing covers only the query and decryption. Pause is called before
                        // deserialization and is skipped when an exception is thrown.
                        readFromOffline.Run(false);
                        
                        var reader = ExecuteReaderReadLock(connection, @"SELECT content FROM [_offline]", null);
                        if (reader == null)
                        {
                            return new List<Connection>();
                        }

                        while (reader.Read())
                        {
                            // Each row's content is decrypted as it is read. Deserialization is
                            // deferred until all rows are collected.
                            serializedConnection_newinsert.Add(new DatabaseConnectionInformation { Data = EncryptionManager.DecryptWithSalt(reader.GetString(0), CurrentVersionKey, OfflineSeed) });
                        }

                        // Any further result set is handed to ReadDataForCacheVersion, which
                        // expects version and cache id columns in that order.
                        if (reader.NextResult())
                        {
                            ReadDataForCacheVersion(reader);
                        }

                        readFromOffline.Pause();

                        return DatabaseConnectionInformation.DeserializeData(serializedConnection_newinsert);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex);
                        return new List<Connection>();
                    }
                    finally
                    {

                        if (OptionManager.Options.EnableOfflineReadWriteLocks)
                        {
                            SQLiteHelper.ReleaseReadLock();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same key is used by every encrypt and decrypt call in this class, so rows can be
        /// read back only with the value that was used to write them.
        /// </summary>
        private static string CurrentVersionKey => "<offline-encryption-key>";

        /// <summary>
        /// True when [_offline] holds at least one row. A null count, a zero count or any exception
        /// gives false. The ExecuteScalar wrapper can also return null after a handled failure.
        /// </summary>
        public override bool HasOfflineSessionChanges
        {
            get
            {
                try
                {
                    var qs_val_1 = ConnectionString;
                    var qs_val_2 = @"SELECT count(ID) FROM [_offline]";
                    long? count = ExecuteScalar<long?>(qs_val_1, qs_val_2);
                    if (count != null && count > 0)
                    {
                        return true;
                    }

                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Removes every [_offline] row and leaves the preference, property and cache tables
        /// untouched.
        /// </summary>
        public override void ClearOfflineFile(bool saveChanges)
        {
            var qs_val_1 = ConnectionString;
            var qs_val_2 = @"DELETE FROM [_offline]";
            ExecuteNonQueryWriteLock(qs_val_1, qs_val_2);
        }

        /// <summary>
        /// Reads expiration from [_cacheInformation], which UpdateOffline keeps as a single row. If
        /// there is no row, the result is null.
        /// </summary>
        public override DateTime? DoGetExpiration()
        {
            var qs_val_1 = ConnectionString;
            var qs_val_2 = @"SELECT expiration FROM [_cacheInformation]";
            return ExecuteScalar<DateTime?>(qs_val_1, qs_val_2);
        }

        /// <summary>
        /// Returns the original content stored with the entry, or null when no row exists or the
        /// column is null.
        /// </summary>
        public override string DoGetOriginalData(Connection connection)
        {
            var cm_val_1 = new[] { new SqliteParameter("entryId", connection.ID) };
            var qs_val_2 = ConnectionString;
            var qs_val_3 = @"SELECT originalContent FROM [_offline] WHERE entryId=@entryId";
            var cm_val_4 = cm_val_1;
            return ExecuteScalar<string>(qs_val_2, qs_val_3, cm_val_4);
        }

        /// <summary>
        /// Returns null when the property is absent or when any exception is thrown. Note that
        /// DoSetProperty stores null values as empty strings, so a property set to null reads back
        /// as "".
        /// </summary>
        public override string DoGetProperty(string propertyName)
        {
            try
            {
                var parameters = new[] { new SqliteParameter("propertyName", propertyName) };
                var qs_val_1 = ConnectionString;
                var qs_val_2 = @"select propertyValue FROM [_baseProperties] WHERE propertyName=@propertyName";
                var cm_val_3 = parameters;
                return ExecuteScalar<string>(qs_val_1, qs_val_2, cm_val_3);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }

            return null;
        }

        /// <summary>
        /// The lock on DataSource keeps concurrent callers from creating or migrating the file at
        /// the same time. force skips the already-initialized check. The order is: create the file
        /// if absent, bring the schema up to date, then set the flag. If CheckVersion throws, the
        /// flag stays false and the next call tries again.
        /// </summary>
        public override void DoInitialize(bool force = false)
        {
            lock (DataSource)
            {
                if (!force)
                {
                    if (DataSource.IsOfflineInitialized)
                    {
                        return;
                    }
                }

                // InitializeDatabase also returns early when the schema already exists, so this
                // check only saves the work of opening the file.
                if (!OfflineManager.OfflineFileExists(this))
                {
                    InitializeDatabase();
                }

                CheckVersion();

                DataSource.IsOfflineInitialized = true;
            }
        }

        /// <summary>
        /// Deletes every row with this entryId. Nothing happens when no row matches.
        /// </summary>
        public override void DoRemove(Connection connection)
        {
            var cm_val_1 = new[] { new SqliteParameter("entryId", connection.ID) };
            var qs_val_2 = ConnectionString;
            var qs_val_3 = @"DELETE FROM [_offline] WHERE entryId=@entryId";
            var cm_val_4 = cm_val_1;
            ExecuteNonQueryWriteLock(qs_val_2, qs_val_3, cm_val_4);
        }

        /// <summary>
        /// This is a no-op for custom offline data sources and when full offline mode is not
        /// allowed. Initialize runs before the write so the tables exist.
        /// </summary>
        public override void DoSetProperty(string propertyName, string value)
        {
            if (DataSource.IsCustomOffline)
            {
                return;
            }

            if (!DataSource.AllowOffline(OfflineMode.Full))
            {
                return;
            }

            Initialize();

            try
            {
                // The name is bound twice because the INSERT uses @propertyName1 and the UPDATE
                // uses @propertyName. A null value is stored as an empty string.
                var parameters = new[] { new SqliteParameter("propertyName1", propertyName), new SqliteParameter("propertyName", propertyName), new SqliteParameter("propertyValue", value ?? string.Empty) };
                var qs_val_1 = ConnectionString;
                var qs_val_2 = @"INSERT OR REPLACE INTO [_baseProperties]([id], [propertyName], [propertyValue]) values(NULL,@propertyName1,@propertyValue);
UPDATE [_baseProperties] set propertyValue=@propertyValue where propertyName=@propertyName;";
                var cm_val_3 = parameters;
                ExecuteNonQueryWriteLock(qs_val_1, qs_val_2, cm_val_3);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }
        }

        /// <summary>
        /// The in-memory version on the data source and on this engine is set before the write.
        /// Because the wrapper can swallow a failed UPDATE, memory may end up ahead of the file.
        /// When [_cacheInformation] has no row, the UPDATE changes nothing.
        /// </summary>
        public override void DoSetVersion(byte[] rollbackVersion)
        {
            DataSource.ConnectionCacheVersion = rollbackVersion;
            Version = rollbackVersion;

            var parameters = new[] { new SqliteParameter("version", rollbackVersion) };
            var qs_val_1 = ConnectionString;
            var qs_val_2 = @"UPDATE [_cacheInformation] set version=@version";
            var cm_val_3 = parameters;
            ExecuteNonQueryWriteLock(qs_val_1, qs_val_2, cm_val_3);
        }

        /// <summary>
        /// Reads the settings text from the [_preference] row or rows whose available column is 0.
        /// If none match, the result is null.
        /// </summary>
        public override string GetDataSourceSettings()
        {
            var qs_val_1 = ConnectionString;
            var qs_val_2 = @"select dataSourceSettings from [_preference] WHERE [available] = 0";
            return ExecuteScalar<string>(qs_val_1, qs_val_2);
        }

        /// <summary>
        /// Loads each stored connection together with its entryId, drops entries that fail to
        /// deserialize to null, and pairs each remaining one with its original content. Fetching
        /// the original content costs one extra lookup per connection. Errors give an empty list,
        /// and the read lock is released in finally.
        /// </summary>
        public override List<OfflineChange> GetOfflineEdits()
        {
            using (var connection = new SqliteConnection(ConnectionString))
            {
                try
                {
                    var serializedConnection_newinsert = new List<DatabaseConnectionInformation>();
                    var reader = ExecuteReaderReadLock(connection, @"SELECT entryId, content FROM [_offline]", null);
                    if (reader == null)
                    {
                        return new List<OfflineChange>();
                    }

                    while (reader.Read())
                    {
                        // ConnectionID comes from the entryId column, so the mapping from row to
                        // entry survives deserialization.
                        serializedConnection_newinsert.Add(new DatabaseConnectionInformation { ConnectionID = reader.GetGuid(0), Data = EncryptionManager.DecryptWithSalt(reader.GetString(1), CurrentVersionKey, OfflineSeed) });
                    }



                    return DatabaseConnectionInformation.DeserializeData(serializedConnection_newinsert).Where(c => c != null)
                        .Select(offlineConnection => new OfflineChange
                        {
                            Offline = offlineConnection, OriginalXml = GetOriginalData(offlineConnection)
                        })
                        .ToList();
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return new List<OfflineChange>();
                }
                finally
                {
                    if (OptionManager.Options.EnableOfflineReadWriteLocks)
                    {
                        SQLiteHelper.ReleaseReadLock();
                    }
                }
            }
        }

        /// <summary>
        /// Creates the SQLite file if it is missing, builds the tables and sets the password. It
        /// then decides which schema version CheckVersion starts from. A brand-new file starts at
        /// version 0, so all ten updates run. A file that already existed but lacked the schema
        /// takes the version it stores instead.
        /// </summary>
        public override void InitializeDatabase()
        {
            var dbFile = OfflineFileName;
            var connectionString = ConnectionString;

            // The helper checks the file and connection string together. When the database is
            // already there, neither the tables nor OfflineVersion are touched.
            if (SQLiteHelper.DatabaseExists(dbFile, connectionString))
            {
                return;
            }

            var dbFileExists = File.Exists(dbFile);

            if (!dbFileExists)
            {
                SqliteConnection.CreateFile(dbFile);
            }

            SQLiteHelper.CreateOfflineTables(connectionString);

            var newVersion = SQLiteHelper.SetPassword(connectionString);

            DataSource.OfflineVersion = 0;
            // Any failure while reading the stored version is swallowed, which leaves
            // OfflineVersion at 0.
            try
            {
                if (dbFileExists)
                {
                    var version = ExecuteScalar<int?>(connectionString, "SELECT [version] FROM [_cacheInformation]");
                    if (version != null)
                    {
                        DataSource.OfflineVersion = version.Value;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Drops every pooled SQLite connection so pooled handles no longer keep the file open.
        /// </summary>
        public override void ReleaseResources()
        {
            SqliteConnection.ClearAllPools();
        }

        public override void SavePassword(string connectionString, SecureString password)
        {
            var ok = SQLiteHelper.ChangePassword(connectionString, DataSource.OfflinePassword);
        }

        /// <summary>
        /// Serializes the current data source settings and writes them into the [_preference] rows
        /// with available = 0. When there is no such row, nothing is written.
        /// </summary>
        public override void UpdateDataSourceSettings()
        {
            var cm_val_1 = new[] { new SqliteParameter("settings", SerializationManager.SaveObjectToString(ConnectionManager.DataSourceSettings)) };
            var qs_val_2 = ConnectionString;
            var qs_val_3 = @"UPDATE [_preference] SET dataSourceSettings=@settings WHERE [available] = 0";
            var cm_val_4 = cm_val_1;
            ExecuteNonQueryWriteLock(qs_val_2, qs_val_3, cm_val_4);
        }

        /// <summary>
        /// Keeps [_cacheInformation] at one row. The id comes from a subquery on the existing row,
        /// so INSERT OR REPLACE overwrites that row in place. On an empty table the subquery yields
        /// NULL, which creates the first row. The UPDATE then sets the same four values on every
        /// row.
        /// </summary>
        public override void UpdateOffline(DateTime expiration)
        {
            var parameters = new[] { new SqliteParameter("cacheId", CacheID), new SqliteParameter("version", Version), new SqliteParameter("expiration", expiration), new SqliteParameter("settings", SerializationManager.SaveObjectToString(ConnectionManager.DataSourceSettings)) };
            var qs_val_1 = ConnectionString;
            var qs_val_2 = @"INSERT OR REPLACE INTO [_cacheInformation](id, cacheId, version, expiration, dataSourceSettings) VALUES((SELECT id from [_cacheInformation]),@cacheId,@version,@expiration,@settings);
UPDATE [_cacheInformation] set version=@version,expiration=@expiration,cacheId=@cacheId,dataSourceSettings=@settings;";
            var cm_val_3 = parameters;
            ExecuteNonQueryWriteLock(qs_val_1, qs_val_2, cm_val_3);
        }

        /// <summary>
        /// The cache id and the version are loaded together by CheckCache, so whichever loader runs
        /// first fills both.
        /// </summary>
        protected override void DoLoadCacheID()
        {
            CheckCache();
        }

        protected override void DoLoadVersion()
        {
            CheckCache();
        }

        /// <summary>
        /// Static field initializers run before the static constructor body, so this list exists by
        /// the time the constructor appends to it. The list's Count is the current schema version.
        /// </summary>
        private static readonly List<string> OfflineDatamodelUpdates = new List<string>();

        /// <summary>
        /// Runs the statement once. On a SqliteException it logs the statement and schema, empties
        /// the main tables, and retries once. If the retry also fails, the file is deleted and
        /// recreated. The exception is rethrown only when recreation returns false and
        /// failOnException is set. Exceptions that are not SqliteException pass straight through,
        /// and affected-row counts are discarded.
        /// </summary>
        private void ExecuteNonQueryWriteLock(string connectionString, string commandText, SqliteParameter[] parameters, bool failOnException = false)
        {
            try
            {
                if (OptionManager.Options.EnableOfflineReadWriteLocks)
                {
                    var cm_val_1 = SQLiteHelper.ExecuteNonQueryWriteLock(connectionString, commandText, parameters, true);
                }
                else
                {
                    var cm_val_2 = SQLiteHelper.ExecuteNonQuery(connectionString, commandText, parameters, true);
                }
            }
            catch (SqliteException sqliteEx)
            {
                // ProcessException runs LogEngineSchema, which deletes all rows from
                // [_businessRules], [_preference] and [_offline] before the retry below.
                ProcessException(sqliteEx, commandText, parameters);

                try
                {
                    if (OptionManager.Options.EnableOfflineReadWriteLocks)
                    {
                        var cm_val_4 = SQLiteHelper.ExecuteNonQueryWriteLock(connectionString, commandText, parameters, true);
                    }
                    else
                    {
                        var cm_val_5 = SQLiteHelper.ExecuteNonQuery(connectionString, commandText, parameters, true);
                    }
                }
                catch (SqliteException)
                {
                    if (!LogInitializationException())
                    {
                        if (failOnException)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overload for statements with no parameters.
        /// </summary>
        private void ExecuteNonQueryWriteLock(string connectionString, string commandText, bool failOnException = false)
        {
            ExecuteNonQueryWriteLock(connectionString, commandText, null, failOnException);
        }

        /// <summary>
        /// Returns an open reader on the caller's connection. The caller owns that connection and,
        /// when locks are enabled, must call ReleaseReadLock. If the retry fails, this version
        /// rethrows whenever recreation fails, whatever the caller wanted. It returns null when
        /// recreation succeeds, and callers treat null as "no rows".
        /// </summary>
        private SqliteDataReader ExecuteReaderReadLock(SqliteConnection connection, string commandText, SqliteParameter[] parameters)
        {
            try
            {
                if (OptionManager.Options.EnableOfflineReadWriteLocks)
                {
                    var cm_val_1 = SQLiteHelper.ExecuteReaderReadLock(connection, commandText, parameters);
                    return cm_val_1;
                }
                else
                {
                    var cm_val_2 = SQLiteHelper.ExecuteReader(connection, commandText, parameters);
                    return cm_val_2;
                }
            }
            catch (SqliteException sqliteEx)
            {
                ProcessException(sqliteEx, commandText, parameters);

                try
                {
                    if (OptionManager.Options.EnableOfflineReadWriteLocks)
                    {
                        var cm_val_4 = SQLiteHelper.ExecuteReaderReadLock(connection, commandText, parameters);
                        return cm_val_4;
                    }
                    else
                    {
                        var cm_val_5 = SQLiteHelper.ExecuteReader(connection, commandText, parameters);
                        return cm_val_5;
                    }
                }
                catch (SqliteException)
                {
                    if (!LogInitializationException())
                    {
                        throw;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Overload for queries with no parameters.
        /// </summary>
        private T ExecuteScalar<T>(string connectionString, string commandText, bool failOnException = false)
        {
            return ExecuteScalar<T>(connectionString, commandText, null, failOnException);
        }

        /// <summary>
        /// Returns the first column of the first row converted to T. If the retry also fails, the
        /// result is default(T) unless the exception is rethrown. For example, long? gives null and
        /// int gives 0. Because of that, callers cannot tell a failed query from an empty result
        /// unless they pass failOnException.
        /// </summary>
        private T ExecuteScalar<T>(string connectionString, string commandText, SqliteParameter[] parameters, bool failOnException = false)
        {
            try
            {
                if (OptionManager.Options.EnableOfflineReadWriteLocks)
                {
                    var cm_val_1 = SQLiteHelper.ExecuteScalarReadLock<T>(connectionString, commandText, parameters, true);
                    return cm_val_1;
                }
                else
                {
                    var cm_val_2 = SQLiteHelper.ExecuteScalar<T>(connectionString, commandText, parameters, true, true);
                    return cm_val_2;
                }
            }
            catch (SqliteException sqliteEx)
            {
                ProcessException(sqliteEx, commandText, parameters);

                try
                {
                    if (OptionManager.Options.EnableOfflineReadWriteLocks)
                    {
                        var cm_val_4 = SQLiteHelper.ExecuteScalarReadLock<T>(connectionString, commandText, parameters, true);
                        return cm_val_4;
                    }
                    else
                    {
                        var cm_val_5 = SQLiteHelper.ExecuteScalar<T>(connectionString, commandText, parameters, true, true);
                        return cm_val_5;
                    }
                }
                catch (SqliteException)
                {
                    if (!LogInitializationException())
                    {
                        if (failOnException)
                        {
                            throw;
                        }
                    }
                }
            }

            return default(T);
        }

        /// <summary>
        /// Writes every CREATE statement from sqlite_master to the info log. It then empties
        /// [_businessRules], [_preference] and [_offline] and runs the [_businessRules] CREATE
        /// statement. Each step appends " done" only after it succeeds. The first failure ends the
        /// remaining steps, is logged silently, and the partial message is still logged in finally.
        /// </summary>
        private void LogEngineSchema()
        {
            var connectionString = ConnectionString;
            using (var connection = new SqliteConnection(connectionString))
            {
                var logMessage = new StringBuilder();
                try
                {
                    // current schema
                    var reader = SQLiteHelper.ExecuteReader(connection, "SELECT sql FROM sqlite_master", null);
                    if (reader != null)
                    {
                        logMessage.Append("Current schema:");
                        var first = true;
                        while (reader.Read())
                        {
                            var sql = reader.GetString(0);
                            if (first)
                            {
                                first = false;
                                // Android's SQLite adds the android_metadata table. When its
                                // CREATE statement is the first one returned, the file is reported
                                // as having no data model and the loop stops. Later rows are not
                                // checked against this text.
                                if (sql == "CREATE TABLE android_metadata (locale TEXT)")
                                {
                                    logMessage.AppendLine("No data model found");
                                    break;
                                }
                                logMessage.AppendLine("Data Model:");
                            }

                            logMessage.AppendLine(reader.GetString(0));
                        }

                        reader.Close();
                    }
                }
                catch (Exception e)
                {
                    LogManager.LogSilentError(e);
                }
                finally
                {
                    LogManager.LogInfo(logMessage.ToString());
                }

                // reset everything as much as possible
                logMessage.Clear();
                try
                {
                    logMessage.Append("Cleanup _businessRules:");
                    SQLiteHelper.ExecuteNonQuery(connectionString, "DELETE FROM [_businessRules]");
                    logMessage.AppendLine(" done");

                    logMessage.Append("Cleanup _preference:");
                    SQLiteHelper.ExecuteNonQuery(connectionString, "DELETE FROM [_preference]");
                    logMessage.AppendLine(" done");

                    logMessage.Append("Cleanup _offline:");
                    SQLiteHelper.ExecuteNonQuery(connectionString, "DELETE FROM [_offline]");
                    logMessage.AppendLine(" done");

                    logMessage.Append("Cleanup:");
                    SQLiteHelper.ExecuteNonQuery(connectionString, @"CREATE TABLE [_businessRules] ( [_id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, [_connectionId] VARCHAR(512) UNIQUE, [message] NTEXT )");
                    logMessage.AppendLine(" done");
                }
                catch (Exception e)
                {
                    LogManager.LogSilentError(e);
                }
                finally
                {
                    LogManager.LogInfo(logMessage.ToString());
                }
            }
        }

        /// <summary>
        /// Logs the failing statement before the schema dump, because LogEngineSchema then deletes
        /// table contents.
        /// </summary>
        private void ProcessException(SqliteException sqliteEx, string commandText, SqliteParameter[] parameters)
        {
            LogException(sqliteEx, commandText, parameters);
            LogEngineSchema();
        }

        /// <summary>
        /// Logs the file path and hands the result of deletion and recreation back to the wrappers.
        /// True tells them the failure was handled, so they do not rethrow.
        /// </summary>
        private bool LogInitializationException()
        {
            var connectionString = OfflineFileName;
            LogManager.LogInfo("Failed to initialize db : " + connectionString);
            return DeleteDBAndRecreate();
        }

        /// <summary>
        /// Runs only until a cache row has been read. It initializes the engine first so the table
        /// exists. If [_cacheInformation] is empty, cachePrepared stays false and the query repeats
        /// on every call. The return inside try still runs the finally that releases the read lock.
        /// </summary>
        private void CheckCache()
        {
            if (cachePrepared)
            {
                return;
            }

            DoInitialize();

            using (var connection = new SqliteConnection(ConnectionString))
            {
                try
                {
                    var reader = ExecuteReaderReadLock(connection, @"SELECT version, cacheId FROM [_cacheInformation]", null);
                    if (reader != null)
                    {
                        ReadDataForCacheVersion(reader);
                    }

                    return;
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }
                finally
                {
                    if (OptionManager.Options.EnableOfflineReadWriteLocks)
                    {
                        SQLiteHelper.ReleaseReadLock();
                    }
                }
            }
        }

        /// <summary>
        /// A version value that is not a byte array, including DBNull, becomes null, and a null
        /// cache id becomes Guid.Empty. If the reader holds several rows, the last row's values
        /// win. cachePrepared is set only when at least one row was read.
        /// </summary>
        private void ReadDataForCacheVersion(SqliteDataReader reader)
        {
            while (reader.Read())
            {
                var version = reader.GetValue(0);
                if (version == DBNull.Value || !(version is byte[]))
                {
                    version = null;
                }

                Version = (byte[])version;

                if (reader.IsDBNull(1))
                {
                    CacheID = Guid.Empty;
                }
                else
                {
                    CacheID = reader.GetGuid(1);
                }

                cachePrepared = true;
            }
        }

        /// <summary>
        /// Brings the schema up to the length of OfflineDatamodelUpdates. An OfflineVersion of -1
        /// means the version is unknown, so it is read from the file; failOnException is set so
        /// that failure can surface. For example, a stored value of 7 runs updates 7, 8 and 9, sets
        /// OfflineVersion to 10, and writes version=10. A stored value of 10 runs nothing and
        /// writes nothing. A value above 10 runs nothing but is still rewritten as 10.
        /// </summary>
        private void CheckVersion()
        {
            int localVersion = DataSource.OfflineVersion;
            var connectionString = ConnectionString;
            if (localVersion == -1)
            {
                // negative number means unknown version
                localVersion = ExecuteScalar<int>(connectionString, "SELECT [version] FROM [_cacheInformation]", true);
            }

            var version = localVersion;

            while (version < OfflineDatamodelUpdates.Count)
            {
                // Each update is run with failOnException, so a failing step stops the loop only
                // when the file could not be deleted and recreated.
                ExecuteNonQueryWriteLock(connectionString, OfflineDatamodelUpdates[version], true);
                ++version;
            }

            DataSource.OfflineVersion = OfflineDatamodelUpdates.Count;

            if (localVersion != OfflineDatamodelUpdates.Count)
            {
                ExecuteNonQueryWriteLock(connectionString, string.Format(@"UPDATE [_cacheInformation] set version={0}", OfflineDatamodelUpdates.Count), true);
            }
        }

        /// <summary>
        /// Deletes the offline file and reinitializes the engine, returning true on success. When
        /// no file exists it only reports that one will be created and returns true. Each attempt
        /// clears the pools, waits, and forces collection and finalizers so that open handles are
        /// released before File.Delete. An IOException uses up one of two attempts, and any other
        /// exception is rethrown.
        /// </summary>
        private bool DeleteDBAndRecreate(Action<string> updateProgress = null)
        {
            string dbFile = OfflineFileName;

            if (!File.Exists(dbFile))
            {
                OfflineManager.HandleReport(String.Format("Creating the offline file...\r\n {0}", dbFile), updateProgress);
                return true;
            }

            var retries = 2; // retry up to twice
            var dbFileWasDeleted = false;

            while (retries > 0)
            {
                try
                {
                    SqliteConnection.ClearAllPools();
                    Thread.Sleep(100);
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Thread.Sleep(100);

                    File.Delete(dbFile);
                    OfflineManager.HandleReport("Deleted corrupt offline file and recreating it...", updateProgress);

                    retries = 0;
                    dbFileWasDeleted = true;
                    Initialize(true); // redo initialization
                }
                catch (IOException io)
                {
                    OfflineManager.HandleReport(String.Format("Retry deleting [{0}].", dbFile), updateProgress);
                    OfflineManager.HandleReport(io, updateProgress);
                    --retries;
                }
                catch (Exception ex)
                {
                    OfflineManager.HandleReport(String.Format("Retry deleting [{0}].", dbFile), updateProgress);
                    OfflineManager.HandleReport(ex, updateProgress);
                    throw;
                }
            }

            // When both attempts fail, the path is added to DeleteOnStartUp once, the options are
            // saved, and false is returned. That false lets the wrappers rethrow.
            if (!dbFileWasDeleted)
            {
                // if we failed deleting the file, mark it for deletion on the next launch.
                if (!OptionManager.Options.DeleteOnStartUp.Contains(dbFile))
                {
                    OptionManager.Options.DeleteOnStartUp.Add(dbFile);
                    OptionManager.SaveOptions();
                }
            }

            return dbFileWasDeleted;
        }

        /// <summary>
        /// Set by ReadDataForCacheVersion and never cleared in this class, so the cache values are
        /// read at most once per engine.
        /// </summary>
        private bool cachePrepared;

        /// <summary>
        /// Logs the exception, then logs the statement followed by its parameters as "name = value"
        /// lines. Values are masked when the parameter name contains "registryflag" or "roflag"
        /// (case-insensitive) and the value is not "true" or "false". Masked values longer than 8
        /// characters keep their first 3 characters, so "abcdefghij" becomes "abc*******"; shorter
        /// ones become "***". Any error while formatting, such as a null Value, is swallowed,
        /// leaving errorMessage null so only the statement is logged.
        /// </summary>
        private void LogException(SqliteException sqliteEx, String commandText, SqliteParameter[] parameters)
        {
            bool addError = LogManager.LogSilentError(sqliteEx); // getting log in with error, second log will be log info
            string errorMessage = null;

            try
            {
                if (!ArrayUtils.IsNullOrEmpty(parameters))
                {
                    errorMessage = System.Environment.NewLine + "Parameters:" + System.Environment.NewLine + parameters.Select(parameter => new { ParameterName = parameter.ParameterName, Value = parameter.Value.ToString(), IsSecure = (parameter.ParameterName.ToLower().Contains("registryflag") || parameter.ParameterName.ToLower().Contains("roflag")) && parameter.Value.ToString().ToLower() != "true" && parameter.Value.ToString().ToLower() != "false" }).Select(item => new { ParameterName = item.ParameterName, Value = !item.IsSecure ? item.Value : (item.Value.Length > 8 ? item.Value.Substring(0, 3) + new string('*', item.Value.Length - 3) : "***") }).Select(item => String.Format("{0} = {1}", item.ParameterName, item.Value)).Aggregate((current, next) => current + System.Environment.NewLine + next, string.Empty);
                }
                else
                {
                    errorMessage = string.Empty;
                }
            }
            catch
            {
            }

            LogManager.LogInfo(commandText + errorMessage);
        }
    }
}
