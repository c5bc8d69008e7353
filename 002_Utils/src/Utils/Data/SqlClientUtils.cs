/*
 * Wraps ADO.NET SqlClient calls for SQL Server: one-shot commands, DataSet queries, catalog
 * lookups and server-side database administration (create, drop, back up, restore, move files,
 * kill sessions). Most members open their own SqlConnection from a connection string and close it
 * in a finally block. The transaction overloads instead reuse the transaction's connection and
 * leave opening and closing to its owner. The administration methods rewrite the connection string
 * to point at master, then clear sessions on the target database before running statements that
 * need it free. Database names and paths spliced into statement text go through the two escape
 * helpers, while lookup values travel as parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;

namespace Daldevel.Utils
{
    /// <summary>
    /// Static members only; the two defaults are process-wide, so setting them affects every later
    /// caller.
    /// </summary>
    public static class SqlClientUtils
    {
        /// <summary>
        /// Read only by CreateSqlConnection. It starts empty, so commands from CreateSqlCommand
        /// have a usable connection only after a caller sets it or the connection is replaced, as
        /// the GetDataSet overloads do.
        /// </summary>
        private static string _defaultConnectionString = string.Empty;
        public static string DefaultConnectionString { get { return _defaultConnectionString; } set { _defaultConnectionString = value; } }
        /// <summary>
        /// Measured in seconds, as SqlCommand.CommandTimeout counts them; in this class only the
        /// short BackupDatabase overload reads it.
        /// </summary>
        private static int _defaultSqlCommandTimeout = 30;
        public static int DefaultSqlCommandTimeout { get { return _defaultSqlCommandTimeout; } set { _defaultSqlCommandTimeout = value; } }

        /// <summary>
        /// Uses the default timeout and kills other sessions on the database before backing it up.
        /// </summary>
        public static bool BackupDatabase(string databaseName, string connectionString, string outputFilename)
        {
            return BackupDatabase(databaseName, connectionString, outputFilename, DefaultSqlCommandTimeout, true);
        }

        /// <summary>
        /// Returns true or throws; no path returns false. SQL Server errors surface as SqlException
        /// from ExecuteNonQuery, and a file missing after a backup to this same machine raises a
        /// plain Exception.
        /// </summary>
        public static bool BackupDatabase(string databaseName, string connectionString, string outputFilename, int commandTimeout, bool isKillConnections)
        {
            // The directory is created on this machine, which only matters when the server writes
            // to the same file system. A bare file name such as "db.bak" gives an empty directory
            // name, so nothing is created.
            string directoryName = Path.GetDirectoryName(outputFilename);

            if (!string.IsNullOrEmpty(directoryName))
            {
                if (!Directory.Exists(directoryName))
                {
                    DirectoryInfo results = Directory.CreateDirectory(directoryName);
                }
            }

            // Sessions are killed through a connection to master, so the connection doing the
            // killing is not itself a session on the target database.
            string connectionStringMaster = ChangeConnectionStringDatabaseToMaster(connectionString);

            if (isKillConnections)
            {
                // The result is ignored. It is false only for an empty database name, and in that
                // case the BACKUP below still runs.
                bool success = KillDatabaseConnections(databaseName, connectionStringMaster);
            }

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                try
                {
                    var sqlCommand = connection.CreateCommand();
                    
                    sqlCommand.CommandType = CommandType.Text;
                    sqlCommand.CommandTimeout = commandTimeout;
                    // The placeholders are not in argument order: {0} is the file path as a string
                    // literal, {1} the bracketed identifier and {2} the name inside the backup set
                    // description. A name like O'Brien becomes O''Brien in the literals, and a]b
                    // becomes [a]]b]. WITH FORMAT starts a new media set, so the file holds this
                    // one backup set, which RestoreDatabase reads as FILE = 1.
                    sqlCommand.CommandText = string.Format(
                        "BACKUP DATABASE [{1}] TO DISK = '{0}' WITH FORMAT, MEDIANAME = 'SQLServerBackups', NAME = 'Full Backup of {2}'",
                        EscapeSqlLiteral(outputFilename),
                        EscapeSqlIdentifier(databaseName),
                        EscapeSqlLiteral(databaseName));
                    int results = sqlCommand.ExecuteNonQuery();

                    // the server writes the file on its own machine; it can be looked for only when that is this one
                    sqlCommand.CommandText = "SELECT SERVERPROPERTY('MachineName')";
                    // Example: the server reports DBHOST and this process runs on DEV01, so the
                    // names differ and true is returned without looking for the file. On the same
                    // machine the file must exist, or the exception below is thrown. The name
                    // comparison ignores case.
                    if (File.Exists(outputFilename) || !StringUtils.AreCaseInsensitiveEquals(Convert.ToString(sqlCommand.ExecuteScalar()), Environment.MachineName))
                    {
                        return true;
                    }

                    throw new Exception("Could not find backup file after backup operation.");
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Splits on ';', rebuilds the string part by part and appends a ';' after every part. Null
        /// or empty input, or an empty database name, returns the string unchanged.
        /// </summary>
        public static string ChangeConnectionStringDatabase(string connectionString, string databaseName)
        {
            if (string.IsNullOrEmpty(connectionString) || string.IsNullOrEmpty(databaseName))
            {
                return connectionString;
            }

            StringBuilder sb = new StringBuilder();

            //Going the free way; may be cookies in the connection string
            foreach (string connectionStringPart in connectionString.Split(';'))
            {
                // Either keyword is matched by prefix, ignoring case, and replaced by Initial
                // Catalog. Example: "Server=s;Database=app;Integrated Security=true" becomes
                // "Server=s;Initial Catalog=master;Integrated Security=true;". Parts are not
                // trimmed, so " Database=app" with a leading space is copied as is. A trailing ';'
                // in the input yields an empty last part, and the result then ends with ";;".
                if (connectionStringPart.StartsWith("Initial Catalog", StringComparison.OrdinalIgnoreCase) || connectionStringPart.StartsWith("Database", StringComparison.OrdinalIgnoreCase))
                {
                    sb.Append(string.Format("Initial Catalog={0}", databaseName));
                }
                else
                {
                    sb.Append(connectionStringPart);
                }

                sb.Append(";");
            }

            return sb.ToString();
        }

        public static string ChangeConnectionStringDatabaseToMaster(string connectionString)
        {
            return ChangeConnectionStringDatabase(connectionString, "master");
        }

        /// <summary>
        /// Issues CREATE DATABASE with the escaped name in brackets; the statement runs from
        /// whatever database the connection string names. Server errors, such as the name already
        /// existing, surface as SqlException.
        /// </summary>
        public static void CreateDatabase(string databaseName, string connectionString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                try
                {
                    var sqlCommand = connection.CreateCommand();

                    sqlCommand.CommandType = CommandType.Text;
                    sqlCommand.CommandText = string.Format("create database [{0}]", EscapeSqlIdentifier(databaseName));

                    var rowsAffected = sqlCommand.ExecuteNonQuery();
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// The command's connection is built from DefaultConnectionString and is not opened here.
        /// The GetDataSet overloads replace it before running, so for them the default plays no
        /// part.
        /// </summary>
        public static SqlCommand CreateSqlCommand(string sql)
        {
            return new SqlCommand(sql, CreateSqlConnection());
        }

        public static SqlConnection CreateSqlConnection()
        {
            return new SqlConnection(DefaultConnectionString);
        }

        /// <summary>
        /// "select 1" yields an int 1 when a row matches and null when none does, which is why the
        /// cast is to int and a missing database gives false. The name is sent as a parameter, so
        /// it needs no escaping.
        /// </summary>
        public static bool DatabaseExists(string databaseName, string connectionString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                try
                {
                    var sqlCommand = connection.CreateCommand();

                    sqlCommand.CommandType = CommandType.Text;
                    sqlCommand.CommandText = "select 1 from sys.databases where name=@DATABASE_NAME";
                    sqlCommand.Parameters.Add(CreateParameter("@DATABASE_NAME", databaseName));

                    object results = sqlCommand.ExecuteScalar();
                    bool returnResult = false;

                    if (!DataSetUtils.IsNullOrDBNull(results))
                    {
                        returnResult = (int)results == 1;
                    }

                    return returnResult;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Same lookup as DatabaseExists, but any non-null database_id counts as present.
        /// </summary>
        public static bool DatabaseExists_OLD(string databaseName, string connectionString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                try
                {
                    var sqlCommand = connection.CreateCommand();

                    sqlCommand.CommandType = CommandType.Text;
                    sqlCommand.CommandText = "SELECT database_id FROM sys.databases WHERE Name = @DATABASE_NAME";
                    sqlCommand.Parameters.Add(CreateParameter("@DATABASE_NAME", databaseName));

                    object results = sqlCommand.ExecuteScalar();
                    
                    return !DataSetUtils.IsNullOrDBNull(results);
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// SQL Server refuses to drop a database that is in use, including by the connection
        /// running the statement. The connection string should therefore name another database, and
        /// KillDatabaseConnections can clear other sessions first.
        /// </summary>
        public static void DropDatabase(string databaseName, string connectionString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                try
                {
                    var sqlCommand = connection.CreateCommand();

                    sqlCommand.CommandType = CommandType.Text;
                    sqlCommand.CommandText = "DROP DATABASE [" + EscapeSqlIdentifier(databaseName) + "]";

                    var rowsAffected = sqlCommand.ExecuteNonQuery();
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        public static SqlParameter CreateParameter()
        {
            return new SqlParameter();
        }

        /// <summary>
        /// A null value is stored as DBNull.Value, because SqlClient treats a null parameter Value
        /// as not supplied and the command would fail instead of passing SQL NULL.
        /// </summary>
        public static SqlParameter CreateParameter(string name, object value)
        {
            SqlParameter parameter = CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;

            return parameter;
        }

        /// <summary>
        /// Runs on the transaction's connection, which must already be open; it is neither opened
        /// nor closed here, and commit or rollback is left to the caller. A null transaction
        /// returns -1, the same value ExecuteNonQuery reports when no row count is available, so
        /// the result alone cannot tell the two apart.
        /// </summary>
        public static int ExecuteNonQuery(string sql, SqlParameter[] parameters, SqlTransaction transaction)
        {
            if (transaction == null)
            {
                return -1;
            }

            var command = transaction.Connection.CreateCommand();

            command.Transaction = transaction;

            // SqlParameterCollection rejects a parameter that already belongs to another command's
            // collection, so the array entries must not be attached elsewhere.
            if (!ArrayUtils.IsNullOrEmpty(parameters))
            {
                command.Parameters.AddRange(parameters);
            }

            command.CommandType = CommandType.Text;
            command.CommandText = sql;

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// The array is typed as IDbDataParameter, but SqlParameterCollection.AddRange accepts only
        /// SqlParameter elements, so other implementations fail at run time.
        /// </summary>
        public static int ExecuteNonQuery(string sql, IDbDataParameter[] parameters, string connectionString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                try
                {
                    var command = connection.CreateCommand();

                    if (!ArrayUtils.IsNullOrEmpty(parameters))
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    command.CommandType = CommandType.Text;
                    command.CommandText = sql;

                    return command.ExecuteNonQuery();
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Extension form, e.g. "DELETE FROM Item".ExecuteNonQuery(connectionString). The null
        /// array binds to the IDbDataParameter overload because the third argument is a string.
        /// </summary>
        public static int ExecuteNonQuery(this string sql, string connectionString)
        {
            return ExecuteNonQuery(sql, null, connectionString);
        }

        /// <summary>
        /// The ExecuteScalar result is unboxed to T, so T must match the column's CLR type exactly.
        /// COUNT(*) returns an int, so ExecuteScalar&lt;int&gt; works and ExecuteScalar&lt;long&gt;
        /// throws InvalidCastException. No rows gives null and a NULL first column gives
        /// DBNull.Value; both throw for a value-type T, and DBNull also throws for string.
        /// </summary>
        public static T ExecuteScalar<T>(string sql, SqlParameter[] parameters, string connectionString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                try
                {
                    var command = connection.CreateCommand();

                    if (!ArrayUtils.IsNullOrEmpty(parameters))
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    command.CommandType = CommandType.Text;
                    command.CommandText = sql;

                    return (T)command.ExecuteScalar();
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Same as the overload above, with the arguments reordered and the parameter array
        /// optional.
        /// </summary>
        public static T ExecuteScalar<T>(string sql, string connectionString, SqlParameter[] parameters = null)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                try
                {
                    var command = connection.CreateCommand();

                    if (!ArrayUtils.IsNullOrEmpty(parameters))
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    command.CommandType = CommandType.Text;
                    command.CommandText = sql;

                    return (T)command.ExecuteScalar();
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Like the transaction form of ExecuteNonQuery, it uses the caller's open connection as
        /// is. A null transaction returns default(T), e.g. 0 for int or null for string, which
        /// cannot be told apart from a real result.
        /// </summary>
        public static T ExecuteScalar<T>(string sql, SqlParameter[] parameters, SqlTransaction transaction)
        {
            if (transaction == null)
            {
                return default(T);
            }

            var command = transaction.Connection.CreateCommand();

            command.Transaction = transaction;

            if (!ArrayUtils.IsNullOrEmpty(parameters))
            {
                command.Parameters.AddRange(parameters);
            }

            command.CommandType = CommandType.Text;
            command.CommandText = sql;

            return (T)command.ExecuteScalar();
        }

        /// <summary>
        /// A two-argument call binds here rather than to the overload with the optional array,
        /// because C# prefers a candidate that needs no default arguments. The cast on null selects
        /// the (sql, parameters, connectionString) overload.
        /// </summary>
        public static T ExecuteScalar<T>(string sql, string connectionString)
        {
            return ExecuteScalar<T>(sql, (SqlParameter[])null, connectionString);
        }

        /// <summary>
        /// Returns null only for a null command. The command is pointed at a fresh connection
        /// opened here, so any connection it held before is ignored. Because that connection is
        /// already open, Fill leaves it open and the finally block closes it.
        /// </summary>
        public static DataSet GetDataSet(SqlCommand sqlCommand, bool schemaOnly, string connectionString)
        {
            if (sqlCommand == null)
            {
                return null;
            }

            SqlDataAdapter sda = new SqlDataAdapter();

            sda.SelectCommand = sqlCommand;

            DataSet ds = new DataSet();

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                try
                {
                    sqlCommand.Connection = connection;

                    // Fill loads rows, naming the tables Table, Table1 and so on when there are
                    // several result sets. FillSchema with SchemaType.Source adds the tables and
                    // their column definitions but no rows.
                    if (!schemaOnly)
                    {
                        //Fill the results...
                        int rowsAffected = sda.Fill(ds);
                    }
                    else
                    {
                        //get the schema...
                        DataTable[] dt = sda.FillSchema(ds, SchemaType.Source);
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return ds;
        }

        /// <summary>
        /// Gets a dataset for a select completed within a transaction;
        /// </summary>
        public static DataSet GetDataSet(SqlCommand sqlCommand, bool schemaOnly, SqlTransaction sqlTransaction)
        {
            // Either argument being null returns null. The connection belongs to the transaction
            // and must be open; it is neither opened nor closed here.
            if (sqlCommand == null)
            {
                return null;
            }

            if (sqlTransaction == null)
            {
                return null;
            }

            SqlDataAdapter sda = new SqlDataAdapter();

            sda.SelectCommand = sqlCommand;

            DataSet ds = new DataSet();

            // Both assignments are needed, because SqlClient refuses to run a command on a
            // connection with a pending local transaction unless the command's Transaction is set
            // to it.
            sqlCommand.Connection = sqlTransaction.Connection;
            sqlCommand.Transaction = sqlTransaction;

            if (!schemaOnly)
            {
                //Fill the results...
                int rowsAffected = sda.Fill(ds);
            }
            else
            {
                //get the schema...
                DataTable[] dt = sda.FillSchema(ds, SchemaType.Source);
            }

            return ds;
        }

        /// <returns>
        /// DataSet anotherTable = SqlClientUtils.GetDataSet(
        ///     "SELECT TOP 50 [Id], [Size], [Description] " +
        ///     "FROM " + ObjectHelper.Item.TABLE_NAME + " " +
        ///     "WHERE Id = @ITEM_ID",
        ///     new SqlParameter[] { new SqlParameter("@ITEM_ID", 225) },
        ///     connectionString);
        /// </returns>
        public static DataSet GetDataSet(string sql, SqlParameter[] sqlParameters, bool metaDataOnly, string connectionString)
        {
            // A null or empty query returns null. metaDataOnly is passed as schemaOnly, so true
            // gives tables with columns and no rows.
            if (string.IsNullOrEmpty(sql))
            {
                return null;
            }

            SqlCommand sqlCommand = CreateSqlCommand(sql);

            if (sqlParameters != null)
            {
                foreach (SqlParameter sqlParameter in sqlParameters)
                {
                    // Add returns the same SqlParameter instance, not a copy. The caller's
                    // parameters stay attached to this command afterwards, so the same array
                    // cannot then be added to another command.
                    SqlParameter sqlParameterCopy = sqlCommand.Parameters.Add(sqlParameter);
                }
            }

            return GetDataSet(sqlCommand, metaDataOnly, connectionString);
        }

        /// <returns>
        /// DataSet anotherTable = SqlClientUtils.GetDataSet(
        ///     "SELECT TOP 50 [Id], [Size], [Description] " +
        ///     "FROM " + ObjectHelper.Item.TABLE_NAME + " " +
        ///     "WHERE Id = @ITEM_ID",
        ///     new SqlParameter[] { new SqlParameter("@ITEM_ID", 225) },
        ///     sqlTransaction);
        /// </returns>
        public static DataSet GetDataSet(string sql, SqlParameter[] sqlParameters, SqlTransaction sqlTransaction)
        {
            // Transaction form with the same parameter handling. It always loads rows, and the
            // query runs on the transaction's connection.
            if (string.IsNullOrEmpty(sql))
            {
                return null;
            }

            SqlCommand sqlCommand = CreateSqlCommand(sql);

            if (sqlParameters != null)
            {
                foreach (SqlParameter sqlParameter in sqlParameters)
                {
                    SqlParameter sqlParameterCopy = sqlCommand.Parameters.Add(sqlParameter);
                }
            }

            return GetDataSet(sqlCommand, false, sqlTransaction);
        }

        /// <summary>
        /// The connection string comes before the parameters here, unlike the other overloads.
        /// </summary>
        public static DataSet GetDataSet(string sql, string connectionString, IDbDataParameter[] dataParameters)
        {
            if (string.IsNullOrEmpty(sql))
            {
                return null;
            }

            SqlCommand sqlCommand = CreateSqlCommand(sql);

            if (dataParameters != null)
            {
                // The foreach variable is typed SqlParameter, so every element is cast, and any
                // other IDbDataParameter implementation throws InvalidCastException.
                foreach (SqlParameter dataParameter in dataParameters)
                {
                    SqlParameter sqlParameterCopy = sqlCommand.Parameters.Add(dataParameter);
                }
            }

            return GetDataSet(sqlCommand, false, connectionString);
        }

        /// <returns>
        /// DataSet ds = SqlClientUtils.GetDataSet("SELECT TOP 50 [Id], [Size], [Description] FROM Item", connectionString);
        /// </returns>
        public static DataSet GetDataSet(string sql, string connectionString)
        {
            if (string.IsNullOrEmpty(sql))
            {
                return null;
            }

            return GetDataSet(CreateSqlCommand(sql), false, connectionString);
        }

        /// <returns>
        /// DataSet ds = SqlClientUtils.GetDataSet("SELECT TOP 50 [Id], [Size], [Description] FROM Item", sqlTransaction);
        /// </returns>
        public static DataSet GetDataSet(string sql, SqlTransaction sqlTransaction)
        {
            if (string.IsNullOrEmpty(sql))
            {
                return null;
            }

            return GetDataSet(CreateSqlCommand(sql), false, sqlTransaction);
        }

        /// <summary>
        /// Returns one row per data or log file of the named database, read from the server-wide
        /// sys.master_files, so it works from any database named in the connection string. An
        /// unknown name gives an empty table. MoveDatabase reads its name and physical_name
        /// columns.
        /// </summary>
        public static DataSet GetDatabaseFileInformation(string databaseName, string connectionString)
        {
            return GetDataSet("select * from sys.master_files where database_id=(select database_id from sys.databases where name=@DATABASE_NAME)", new SqlParameter[] { CreateParameter("@DATABASE_NAME", databaseName) }, false, connectionString);
        }

        /// <summary>
        /// Returns one row per column of every table with this name in any schema, sorted by column
        /// name rather than by column position.
        /// </summary>
        public static DataSet GetTableFieldNames(string tableName, string connectionString)
        {
            SqlParameter sqlParameter = new SqlParameter("@TABLE_NAME", tableName);

            return GetDataSet("SELECT COLUMN_NAME, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE, IS_NULLABLE FROM INFORMATION_SCHEMA.COLUMNS WHERE (TABLE_NAME = @TABLE_NAME) ORDER BY COLUMN_NAME", new SqlParameter[] { sqlParameter }, false, connectionString);
        }

        /// <summary>
        /// Lists base tables only; views come from GetViewNames. Names are returned without their
        /// schema.
        /// </summary>
        public static DataSet GetTableNames(string connectionString)
        {
            return GetDataSet("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE (TABLE_TYPE = 'BASE TABLE') ORDER BY TABLE_NAME", null, false, connectionString);
        }

        /// <summary>
        /// Keeps key columns whose constraint is a foreign key, found via OBJECT_ID on the schema
        /// plus the bracket-quoted constraint name, ordered by position within the key.
        /// </summary>
        public static DataSet GetTableRelations(string tableName, string connectionString)
        {
            SqlParameter sqlParameter = new SqlParameter("@TABLE_NAME", tableName);

            return GetDataSet("SELECT [TABLE_NAME], [COLUMN_NAME], [ORDINAL_POSITION] FROM [INFORMATION_SCHEMA].[KEY_COLUMN_USAGE] WHERE OBJECTPROPERTY(OBJECT_ID(CONSTRAINT_SCHEMA + '.' + QUOTENAME(CONSTRAINT_NAME)), 'IsForeignKey') = 1 AND REFERENCED_TABLE_NAME = @TABLE_NAME ORDER BY ORDINAL_POSITION", new SqlParameter[] { sqlParameter }, false, connectionString);
        }

        /// <returns>
        /// Returns a DataSet with one Table element "TABLE_NAME" for the table names.
        /// </returns>
        public static DataSet GetViewNames(string connectionString)
        {
            // Same query as GetTableNames, with TABLE_TYPE 'VIEW'.
            return GetDataSet("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE (TABLE_TYPE = 'VIEW') ORDER BY TABLE_NAME", null, false, connectionString);
        }

        /// <summary>
        /// Returns false only for an empty name, and true otherwise whether or not any session was
        /// killed; SQL errors propagate. The connection string should point at another database,
        /// such as master, because SQL Server refuses to KILL the session that issues it.
        /// </summary>
        public static bool KillDatabaseConnections(string databaseName, string connectionString)
        {
            //The SqlConnection object does an internal pool cache, so we can't easily kill connections
            //in our pools. We need to make sure that we clear out our pools first...
            if (string.IsNullOrEmpty(databaseName))
            {
                return false;
            }

            SqlConnection.ClearAllPools();

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                try
                {
                    DataSet ds = new DataSet();
                    SqlCommand sqlCommand = connection.CreateCommand();
                    // The LEFT OUTER JOIN yields one row per session, plus a row with no
                    // session_id for each database that has none. Rows are matched to databaseName
                    // below by a trimmed, case-insensitive comparison.
                    sqlCommand.CommandText = "SELECT name, session_id FROM sys.databases LEFT OUTER JOIN sys.dm_exec_sessions ON sys.databases.database_id = sys.dm_exec_sessions.database_id";
                    sqlCommand.CommandType = CommandType.Text;
                    SqlDataAdapter sda = new SqlDataAdapter();
                    sda.SelectCommand = sqlCommand;
                    int rowsAffected = sda.Fill(ds);
                    sqlCommand.CommandType = CommandType.Text;
                    // The same command object is reused for the KILL batch, so its text is cleared
                    // before being appended to.
                    sqlCommand.CommandText = string.Empty;

                    foreach (DataRow dataRow in ds.Tables[0].Rows)
                    {
                        string name = DataSetUtils.ReadValueAsString(dataRow, "name");
                        string sessionId = DataSetUtils.ReadValueAsString(dataRow, "session_id");

                        if (StringUtils.AreCaseInsensitiveEquals(name.Trim(), databaseName))
                        {
                            if (!string.IsNullOrEmpty(sessionId))
                            {
                                // Example: sessions 53 and 61 on the database give "kill 53; kill
                                // 61; ", sent as one batch. Rows whose session_id reads as empty
                                // add nothing.
                                sqlCommand.CommandText += "kill " + sessionId + "; ";
                            }
                        }
                    }

                    // If no session matched, the text stays empty and nothing is executed.
                    if (!string.IsNullOrEmpty(sqlCommand.CommandText))
                    {
                        sqlCommand.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// Reads file locations through master, kills sessions and takes the database offline. It
        /// then moves each file with File.Move on this machine, repoints each with ALTER DATABASE
        /// ... MODIFY FILE and brings the database back online. Returns an empty string on success
        /// or when nothing needs moving, and the exception message on failure inside the try.
        /// Errors raised before it, such as from the file lookup or opening the connection, are
        /// thrown instead.
        /// </summary>
        public static string MoveDatabase(string databaseName, string newFileDirectory, string connectionString)
        {
            string connectionStringMaster = SqlClientUtils.ChangeConnectionStringDatabaseToMaster(connectionString);
            DataSet dataSet = SqlClientUtils.GetDatabaseFileInformation(databaseName, connectionStringMaster);
            SqlClientUtils.KillDatabaseConnections(databaseName, connectionStringMaster);

            string oldDirectory = string.Empty;

            // The old directory is taken from the first file only; files in other directories are
            // still moved by the loop below. With no file rows it stays empty.
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                oldDirectory = Path.GetDirectoryName(dataSet.Tables[0].Rows[0]["physical_name"].ToString().Trim());
            }

            if (!Directory.Exists(newFileDirectory))
            {
                Directory.CreateDirectory(newFileDirectory);
            }

            // Plain ordinal string comparison. "D:\Data" equals a directory read back by
            // GetDirectoryName, but "D:\Data\" or different letter case does not, and leads to a
            // full move.
            if (newFileDirectory == oldDirectory)
            {
                return string.Empty;
            }

            // Built before the try so that the catch block can use it to bring the database back
            // online.
            string setOnline = "ALTER DATABASE [" + EscapeSqlIdentifier(databaseName) + "] SET ONLINE";

            using (SqlConnection connection = new SqlConnection(connectionStringMaster))
            {
                connection.Open();

                try
                {
                    var sqlCommand = connection.CreateCommand();
                    // ROLLBACK IMMEDIATE rolls back the open transactions of any remaining
                    // sessions, so the files are released before they are moved.
                    sqlCommand.CommandText = "ALTER DATABASE [" + EscapeSqlIdentifier(databaseName) + "] SET OFFLINE WITH ROLLBACK IMMEDIATE";
                    sqlCommand.CommandType = CommandType.Text;
                    var rowsAffected = sqlCommand.ExecuteNonQuery();

                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        // Files keep their names and only the directory changes, e.g.
                        // D:\Data\app.mdf to E:\NewData\app.mdf. File.Move runs in this process,
                        // so the server's paths must be reachable from this machine.
                        string newFileName = newFileDirectory + "\\" + Path.GetFileName(dataRow["physical_name"].ToString().Trim());

                        File.Move(dataRow["physical_name"].ToString().Trim(), newFileName);
                    }

                    var stringBuilder = new StringBuilder();
                    stringBuilder.Append("ALTER DATABASE [");
                    stringBuilder.Append(EscapeSqlIdentifier(databaseName));
                    stringBuilder.Append("] MODIFY FILE (");

                    // Builds one MODIFY FILE statement per file, using the logical name from the
                    // name column, joined with "; ". For files app and app_log the text is ALTER
                    // DATABASE [app] MODIFY FILE (NAME = 'app', FILENAME = 'E:\NewData\app.mdf');
                    // ALTER DATABASE [app] MODIFY FILE (NAME = 'app_log', FILENAME =
                    // 'E:\NewData\app_log.ldf').
                    for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                    {
                        stringBuilder.Append("NAME = '");
                        stringBuilder.Append(EscapeSqlLiteral(dataSet.Tables[0].Rows[i]["name"].ToString().Trim()));
                        stringBuilder.Append("', FILENAME = '");
                        stringBuilder.Append(EscapeSqlLiteral(newFileDirectory + "\\" + Path.GetFileName(dataSet.Tables[0].Rows[i]["physical_name"].ToString().Trim())));
                        stringBuilder.Append("')");

                        if (i != dataSet.Tables[0].Rows.Count - 1)
                        {
                            stringBuilder.Append("; ALTER DATABASE [" + EscapeSqlIdentifier(databaseName) + "] MODIFY FILE (");
                        }
                    }

                    sqlCommand.CommandText = stringBuilder.ToString().Trim();
                    sqlCommand.CommandType = CommandType.Text;
                    rowsAffected = sqlCommand.ExecuteNonQuery();

                    // Reached only after every earlier statement and move succeeded; the catalog
                    // now points at the new paths.
                    sqlCommand.CommandText = setOnline;
                    rowsAffected = sqlCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // Best-effort attempt to bring the database back online. A failure here is
                    // swallowed so the original message is returned. Files moved before the
                    // failure stay in the new directory.
                    try
                    {
                        new SqlCommand(setOnline, connection).ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                    }

                    return ex.Message;
                }
                finally
                {
                    connection.Close();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// The default timeout here is 30 * 10 = 300 seconds, independent of
        /// DefaultSqlCommandTimeout.
        /// </summary>
        public static bool RestoreDatabase(string databaseName, string connectionString, string inputFilename)
        {
            return RestoreDatabase(databaseName, connectionString, inputFilename, 30 * 10);
        }

        /// <summary>
        /// Returns false only when the backup file is missing on this machine, true after a
        /// successful restore, and throws on SQL errors. File.Exists checks this machine's file
        /// system, while the server reads the path on its own.
        /// </summary>
        public static bool RestoreDatabase(string databaseName, string connectionString, string inputFilename, int commandTimeout)
        {
            if (!File.Exists(inputFilename))
            {
                return false;
            }

            string connectionStringMaster = SqlClientUtils.ChangeConnectionStringDatabaseToMaster(connectionString);
            //Attempt to kill all the connections to the database we want to restore; ours goes through master, so it is not one of them
            bool success = SqlClientUtils.KillDatabaseConnections(databaseName, connectionStringMaster);

            using (SqlConnection connection = new SqlConnection(connectionStringMaster))
            {
                connection.Open();

                try
                {
                    var sqlCommand = connection.CreateCommand();
                    sqlCommand.CommandType = CommandType.Text;
                    sqlCommand.CommandTimeout = commandTimeout;
                    // FILE = 1 reads the first backup set in the file, which is the only one when
                    // BackupDatabase wrote it WITH FORMAT. REPLACE overwrites an existing database
                    // of that name, and STATS = 10 makes the server report progress every ten
                    // percent.
                    sqlCommand.CommandText = string.Format(
                        "RESTORE DATABASE [{1}] FROM DISK = '{0}' WITH FILE = 1, MEDIANAME = 'SQLServerBackups', REPLACE, NOUNLOAD, STATS = 10",
                        EscapeSqlLiteral(inputFilename),
                        EscapeSqlIdentifier(databaseName));

                    int rowsAffected = sqlCommand.ExecuteNonQuery();

                    return true;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Doubles closing brackets so the name stays inside [ ]: a]b becomes a]]b, written as
        /// [a]]b]. Null stays null and formats as empty text.
        /// </summary>
        private static string EscapeSqlIdentifier(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles single quotes for use inside '...': O'Brien becomes O''Brien. Null stays null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
