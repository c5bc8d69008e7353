using System;
using System.Globalization;
using System.IO;
using System.Security;
using System.Threading;
using Daldevel.Utils;
using Mono.Data.Sqlite;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Runs commands on a SQLite file, optionally under a process-wide read/write lock.
    /// </summary>
    public static class SQLiteHelper
    {
        private static readonly ReaderWriterLockSlim FileLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// Names the parameters as the command text does (@name).
        /// </summary>
        public static void PrepareDbCommand(SqliteCommand command)
        {
            foreach (SqliteParameter parameter in command.Parameters)
            {
                if (!string.IsNullOrEmpty(parameter.ParameterName) && "@:$".IndexOf(parameter.ParameterName[0]) < 0)
                {
                    parameter.ParameterName = "@" + parameter.ParameterName;
                }
            }
        }

        public static int ExecuteNonQuery(string connectionString, string commandText, SqliteParameter[] parameters = null, bool throwOnError = false)
        {
            try
            {
                using (var connection = new SqliteConnection(connectionString))
                {
                    connection.Open();
                    using (var command = CreateCommand(connection, commandText, parameters))
                    {
                        return command.ExecuteNonQuery();
                    }
                }
            }
            catch (SqliteException)
            {
                if (throwOnError)
                {
                    throw;
                }

                return -1;
            }
        }

        public static int ExecuteNonQueryWriteLock(string connectionString, string commandText, SqliteParameter[] parameters, bool throwOnError)
        {
            FileLock.EnterWriteLock();
            try
            {
                return ExecuteNonQuery(connectionString, commandText, parameters, throwOnError);
            }
            finally
            {
                FileLock.ExitWriteLock();
            }
        }

        public static SqliteDataReader ExecuteReader(SqliteConnection connection, string commandText, SqliteParameter[] parameters)
        {
            if (connection.State != System.Data.ConnectionState.Open)
            {
                connection.Open();
            }

            return CreateCommand(connection, commandText, parameters).ExecuteReader();
        }

        /// <summary>
        /// Reads under the read lock, which the caller releases with ReleaseReadLock once done reading.
        /// </summary>
        public static SqliteDataReader ExecuteReaderReadLock(SqliteConnection connection, string commandText, SqliteParameter[] parameters)
        {
            FileLock.EnterReadLock();
            return ExecuteReader(connection, commandText, parameters);
        }

        public static void ReleaseReadLock()
        {
            if (FileLock.IsReadLockHeld)
            {
                FileLock.ExitReadLock();
            }
        }

        public static T ExecuteScalar<T>(string connectionString, string commandText, SqliteParameter[] parameters, bool throwOnError, bool convert)
        {
            object value;
            try
            {
                using (var connection = new SqliteConnection(connectionString))
                {
                    connection.Open();
                    using (var command = CreateCommand(connection, commandText, parameters))
                    {
                        value = command.ExecuteScalar();
                    }
                }
            }
            catch (SqliteException)
            {
                if (throwOnError)
                {
                    throw;
                }

                return default(T);
            }

            if (value == null || value == DBNull.Value)
            {
                return default(T);
            }

            if (value is T || !convert)
            {
                return (T)value;
            }

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(Guid))
            {
                return (T)(object)(value is byte[] bytes ? new Guid(bytes) : new Guid(value.ToString()));
            }

            if (type == typeof(DateTime) && value is string text)
            {
                return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture);
            }

            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public static T ExecuteScalarReadLock<T>(string connectionString, string commandText, SqliteParameter[] parameters, bool throwOnError)
        {
            FileLock.EnterReadLock();
            try
            {
                return ExecuteScalar<T>(connectionString, commandText, parameters, throwOnError, true);
            }
            finally
            {
                FileLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Whether the file holds the offline tables.
        /// </summary>
        public static bool DatabaseExists(string fileName, string connectionString)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            return ExecuteScalar<long>(connectionString, "SELECT count(*) FROM sqlite_master WHERE type='table' AND name='_offline'", null, false, true) > 0;
        }

        /// <summary>
        /// Creates the offline tables that the offline engine's data-model updates alter and its queries fill, with the
        /// one data-model row (version 0) and the one preference row they update.
        /// </summary>
        public static void CreateOfflineTables(string connectionString)
        {
            ExecuteNonQuery(connectionString, @"CREATE TABLE IF NOT EXISTS [_offline] ([id] INTEGER PRIMARY KEY AUTOINCREMENT, [entryId] GUID UNIQUE, [content] NTEXT, [originalContent] NTEXT, [offlineAction] NVARCHAR(50), [parent] NVARCHAR(50));
CREATE TABLE IF NOT EXISTS [_cacheInformation] ([id] INTEGER PRIMARY KEY AUTOINCREMENT, [cacheId] GUID, [version], [expiration] DATETIME, [dataSourceSettings] NTEXT);
CREATE TABLE IF NOT EXISTS [_baseProperties] ([id] INTEGER PRIMARY KEY AUTOINCREMENT, [propertyName] NVARCHAR(255) UNIQUE, [propertyValue] NTEXT);
CREATE TABLE IF NOT EXISTS [_preference] ([id] INTEGER PRIMARY KEY AUTOINCREMENT, [available] INTEGER, [dataSourceSettings] NTEXT, [recentConnections] NTEXT);
INSERT INTO [_cacheInformation] ([version]) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM [_cacheInformation]);
INSERT INTO [_preference] ([available]) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM [_preference]);", null, true);
        }

        /// <summary>
        /// Keys the file with the password of the connection string; false when there is none or this SQLite can't encrypt files.
        /// </summary>
        public static bool SetPassword(string connectionString)
        {
            var builder = new SqliteConnectionStringBuilder(connectionString);
            return !string.IsNullOrEmpty(builder.Password) && ChangePassword(connectionString, builder.Password.ToSecureString());
        }

        /// <summary>
        /// Changes the file's key; false when there is no password or this SQLite can't encrypt files.
        /// </summary>
        public static bool ChangePassword(string connectionString, SecureString password)
        {
            var plain = StringUtils.FromSecureString(password);
            if (string.IsNullOrEmpty(plain))
            {
                return false;
            }

            try
            {
                using (var connection = new SqliteConnection(connectionString))
                {
                    connection.Open();
                    connection.ChangePassword(plain);
                    return true;
                }
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
        }

        private static SqliteCommand CreateCommand(SqliteConnection connection, string commandText, SqliteParameter[] parameters)
        {
            var command = new SqliteCommand(commandText, connection);
            if (parameters != null)
            {
                command.Parameters.AddRange(parameters);
            }

            PrepareDbCommand(command);
            return command;
        }
    }
}
