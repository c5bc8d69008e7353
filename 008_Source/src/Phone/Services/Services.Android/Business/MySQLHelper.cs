/*
 * Works against MySQL: it creates a database when none of that name exists, runs non-query SQL,
 * checks that a connection works, and exports the structure of the connected database as an XML
 * string. CreateSchema first calls SchemaExists, which opens its own connection, and then runs the
 * create statement through the transaction overload of ExecuteNonQuery. The connection-string
 * overloads open and close a new connection on each call, while the transaction overload borrows
 * the caller's connection. GetDatabaseSchema runs one batch of seven queries, maps each result set
 * to a private row class, and then groups the rows by table name into nested XML.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MySql.Data;
using MySql.Data.MySqlClient;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using System.Xml.Linq;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class MySQLHelper
    {
        /// <summary>
        /// GetDatabaseSchema reads the result sets by position, so their order here is a contract:
        /// 0 holds version, database and host, 1 columns, 2 triggers, 3 routines, 4 views, 5
        /// constraints, 6 constraint columns. Each query is limited to database(), the default
        /// schema of the connection string, and the first query reads a DatabaseInfo table there.
        /// Lengths of 65535 or more are returned as null, so large text types get no length
        /// element.
        /// </summary>
        private const string GetDatabaseSchemaSQL = @"
select
    (select DatabaseVersion from DatabaseInfo limit 1)
    ,database()
    ,@@hostname;
    
-- Tables & Columns
SELECT table_name as 'Table', column_name as 'Name', COLUMN_DEFAULT as 'Default', IS_NULLABLE as 'Nullable', DATA_TYPE as 'Type', case when CHARACTER_MAXIMUM_LENGTH >= 65535 then null else CHARACTER_MAXIMUM_LENGTH END as 'Length'
FROM information_schema.columns
WHERE table_schema = database()
order by 1, 2;

-- triggers
select EVENT_OBJECT_TABLE as 'Table', trigger_name as 'Name', ACTION_TIMING as 'Timing', EVENT_MANIPULATION as 'Event', ACTION_ORIENTATION as 'Orientation', action_statement as 'Code'
from information_schema.triggers
WHERE trigger_schema = database()
order by 1;

-- procedures/functions
select ROUTINE_NAME as 'Name', ROUTINE_TYPE as 'Type', DATA_TYPE as 'DataType', ROUTINE_DEFINITION as 'Code'
from information_schema.routines
WHERE routine_schema = database()
order by 1;

-- views
select table_NAME as 'Name', view_DEFINITION as 'Code'
from information_schema.views
WHERE table_schema = database()
order by 1;

-- constraints
select constraint_name as 'Name', TABLE_NAME as 'Table', CONSTRAINT_TYPE as 'Type'
from information_schema.TABLE_CONSTRAINTS
WHERE CONSTRAINT_SCHEMA = database()
order by 2, 1;

-- constraint columns
select Table_NAME as 'Table', CONSTRAINT_NAME as 'Name', COLUMN_NAME as 'Column', Ordinal_Position as 'Position', Referenced_table_name as 'ReferencedTable', Referenced_Column_Name as 'ReferencedColumn'
from information_schema.KEY_COLUMN_USAGE
WHERE CONSTRAINT_SCHEMA = database()
order by CONSTRAINT_NAME, ORDINAL_POSITION;
";

        /// <summary>
        /// Returns at once when the schema already exists. A MySqlException from opening or
        /// creating is shown to the user and swallowed, so the caller gets no signal of failure;
        /// other exception types propagate.
        /// </summary>
        public static void CreateSchema(string schema, string connectionString)
        {
            if (MySQLHelper.SchemaExists(schema, connectionString)) return;

            using (var connection = new MySqlConnection(connectionString))
            {
                try
                {
                    connection.Open();

                    MySqlTransaction trans = connection.BeginTransaction();

                    // Backticks in the name are doubled so the name cannot end the quoted
                    // identifier early, and a null name becomes an empty one. The affected-row
                    // count is not used.
                    var result = ExecuteNonQuery("create database `" + (schema ?? string.Empty).Replace("`", "``") + "`", null, trans);

                    trans.Commit();
                }
                catch (MySqlException ex)
                {
                    bool r = UIService.ShowErrorMessage(MsgResources.FailedToCreateSchema + ex.Message, false);
                }
            }
        }

        /// <summary>
        /// Runs on the transaction's connection, which must already be open, and leaves commit or
        /// rollback to the caller. A null transaction returns -1 without executing anything;
        /// otherwise the provider's affected-row count is returned.
        /// </summary>
        public static int ExecuteNonQuery(string sql, MySqlParameter[] parameters, MySqlTransaction transaction)
        {
            if (transaction == null)
                return -1;

            MySqlCommand command = transaction.Connection.CreateCommand();
            command.Transaction = transaction;

            // Parameters are attached only when ArrayUtils.IsNullOrEmpty reports false, so a null
            // array is allowed.
            if (!ArrayUtils.IsNullOrEmpty(parameters))
                command.Parameters.AddRange(parameters);

            command.CommandType = CommandType.Text;
            command.CommandText = sql;
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Opens a new connection for this single statement with no explicit transaction; the
        /// finally block closes it even when execution throws, before the using block disposes it.
        /// </summary>
        public static int ExecuteNonQuery(string sql, IDbDataParameter[] parameters, string connectionString)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                try
                {
                    MySqlCommand command = connection.CreateCommand();

                    if (!ArrayUtils.IsNullOrEmpty(parameters))
                        command.Parameters.AddRange(parameters);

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
        /// Shorthand for a statement that has no parameters.
        /// </summary>
        public static int ExecuteNonQuery(string sql, string connectionString)
        {
            return MySQLHelper.ExecuteNonQuery(sql, null, connectionString);
        }

        /// <summary>
        /// Builds the XML export. Every schema object in it is sorted by name, and table content is
        /// grouped by table name.
        /// </summary>
        public static string GetDatabaseSchema(string connectionString)
        {
            DataSet ds = new DataSet();
            // Fill opens and closes the connection itself and puts each result set of the batch
            // into ds.Tables in order.
            MySqlDataAdapter adapter = new MySqlDataAdapter(GetDatabaseSchemaSQL, connectionString);

            int result = adapter.Fill(ds);

            // These direct casts require the first row to hold a non-null int version and non-null
            // strings. If DatabaseInfo has no rows, the subquery yields DBNull and the cast
            // throws.
            var version = (int)ds.Tables[0].Rows[0][0];
            var schemaName = (string)ds.Tables[0].Rows[0][1];
            var hostname = (string)ds.Tables[0].Rows[0][2];

            // The as casts turn DBNull, or a value of another type, into null, so absent defaults
            // and the lengths nulled by the query become null properties.
            var columns = ds.Tables[1].Rows.Cast<DataRow>().Select(x => new ColumnInfo
            {
                Table = x["Table"] as string,
                Name = x["Name"] as string,
                Default = x["Default"] as string,
                Nullable = x["Nullable"] as string,
                Type = x["Type"] as string,
                Length = x["Length"] as long?,
            }).ToList();

            var triggers = ds.Tables[2].Rows.Cast<DataRow>().Select(x => new TriggerInfo
            {
                Table = x["Table"] as string,
                Name = x["Name"] as string,
                Timing = x["Timing"] as string,
                Event = x["Event"] as string,
                Orientation = x["Orientation"] as string,
                Code = x["Code"] as string
            }).ToList();

            var procedures = ds.Tables[3].Rows.Cast<DataRow>().Select(x => new ProcedureInfo
            {
                Name = x["Name"] as string,
                Type = x["Type"] as string,
                DataType = x["DataType"] as string,
                Code = x["Code"] as string
            }).ToList();

            var views = ds.Tables[4].Rows.Cast<DataRow>().Select(x => new ViewInfo
            {
                Name = x["Name"] as string,
                Code = x["Code"] as string
            }).ToList();

            var constraints = ds.Tables[5].Rows.Cast<DataRow>().Select(x => new ConstraintInfo
            {
                Table = x["Table"] as string,
                Name = x["Name"] as string,
                Type = x["Type"] as string
            }).ToList();

            // A missing or non-long ordinal position falls back to 0, which sorts that column
            // first within its constraint.
            var constraintsColumns = ds.Tables[6].Rows.Cast<DataRow>().Select(x => new ConstraintColumnInfo
            {
                Table = x["Table"] as string,
                Name = x["Name"] as string,
                ColumnName = x["Column"] as string,
                Position = (long)(x["Position"] as long? ?? 0),
                ReferencedTable = x["ReferencedTable"] as string,
                ReferencedColumn = x["ReferencedColumn"] as string
            }).ToList();

            // The table list comes only from column rows, so triggers and constraints attached to
            // a table name that has no column rows are left out of the output.
            var allTables = columns.Select(x => x.Table).Distinct().OrderBy(x => x).ToList();

            // XElement ignores null children, which is how optional elements are left out. For
            // example, a column with Length 255 gets <length>255</length>, while a longtext
            // column, whose length the query nulled, gets none. Constraint columns are matched on
            // both constraint name and table because a name such as PRIMARY repeats across tables.
            // Code is wrapped in CDATA, and a null procedure body becomes an empty one.
            return new XElement("schema",
                new XElement("version", version),
                new XElement("hostname", hostname),
                new XElement("name", schemaName),
                new XElement("tables", allTables.Select(table => new XElement("table",
                    new XElement("name", table),
                    new XElement("columns", columns.Where(x => x.Table == table).OrderBy(x => x.Name)
                        .Select(x => new XElement("column",
                            new XElement("name", x.Name),
                            !string.IsNullOrEmpty(x.Default) ? new XElement("default", x.Default) : null,
                            new XElement("nullable", x.Nullable),
                            new XElement("type", x.Type),
                            x.Length.HasValue ? new XElement("length", x.Length) : null))),
                    new XElement("constraints", constraints.Where(x => x.Table == table).OrderBy(x => x.Name)
                        .Select(x => new XElement("constraint",
                            new XElement("name", x.Name),
                            new XElement("type", x.Type),
                            new XElement("columns", constraintsColumns.Where(c => c.Name == x.Name && c.Table == x.Table).OrderBy(c => c.Position).Select(k => new XElement("column",
                                new XElement("name", k.ColumnName),
                                !string.IsNullOrEmpty(k.ReferencedTable) ? new XElement("referencedTable", k.ReferencedTable) : null,
                                string.IsNullOrEmpty(k.ReferencedColumn) ? null : new XElement("referencedColumn", k.ReferencedColumn)
                            )))))),
                    new XElement("triggers", triggers.Where(x => x.Table == table).OrderBy(x => x.Name)
                        .Select(x => new XElement("trigger",
                            new XElement("name", x.Name),
                            new XElement("timing", x.Timing),
                            new XElement("event", x.Event),
                            new XElement("orientation", x.Orientation),
                            new XElement("code", new XCData(x.Code)))))))),
                new XElement("procedures", procedures.OrderBy(x => x.Name).Select(x => new XElement("procedure",
                        new XElement("name", x.Name),
                        new XElement("type", x.Type),
                        new XElement("dataType", x.DataType),
                        new XElement("code", new XCData(x.Code ?? string.Empty))))),
                new XElement("views", views.OrderBy(x => x.Name).Select(x => new XElement("view",
                        new XElement("name", x.Name),
                        new XElement("code", new XCData(x.Code))))))
                .ToString();
        }

        /// <summary>
        /// The name is passed as a parameter rather than spliced into the SQL. ExecuteScalar
        /// returns the first column of the first row, or null when no schema matches.
        /// </summary>
        public static bool SchemaExists(String schemaName, String connectionString)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                try
                {
                    MySqlCommand command = connection.CreateCommand();
                    command.CommandType = CommandType.Text;
                    command.CommandText = "select schema_name from information_schema.schemata where schema_name = ?schemaName";
                    var tmp = command.Parameters.Add(new MySqlParameter("?schemaName", schemaName));

                    object result = command.ExecuteScalar();

                    bool isSchemaExists = false;
                    // The comparison is skipped when DataSetUtils.IsNullOrDBNull reports null or
                    // DBNull. Otherwise the returned name must equal schemaName with the same case
                    // under C# string equality; for example, a stored "shop" does not match
                    // "Shop".
                    if (!DataSetUtils.IsNullOrDBNull(result))
                    {
                        isSchemaExists = result.ToString() == schemaName;
                    }

                    return isSchemaExists;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns an empty string on success, or the exception message on failure, so callers test
        /// for emptiness. Only exceptions inside the try are caught; one thrown while constructing
        /// the MySqlConnection from the string propagates.
        /// </summary>
        public static string TestSchemaConnection(string connectionString)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                try
                {
                    if (OptionManager.Options.IsDebugLevel(DebugLevel.Debug))
                    {
                        // Only at Debug level, a copy of the connection string is shown with its
                        // password replaced, so the real password is never displayed.
                        MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(connectionString);
                        builder.Password = "***";
                        UIService.ShowMessage(string.Format(MsgResources.UsingConnectionStringX, builder.ToString()));
                    }

                    connection.Open();
                    // A successful execute proves that the server accepts commands and not just
                    // the login. The reader is never read, and disposing the connection ends it.
                    new MySqlCommand("SELECT 1", connection).ExecuteReader();
                    return string.Empty;
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// One row of the columns result set. Length is null for types without a length and for
        /// lengths of 65535 or more.
        /// </summary>
        private class ColumnInfo
        {
            public string Default { get; set; }
            public long? Length { get; set; }
            public string Name { get; set; }
            public string Nullable { get; set; }
            public string Table { get; set; }
            public string Type { get; set; }
        }

        /// <summary>
        /// One table constraint, later matched to its key columns by name and table.
        /// </summary>
        private class ConstraintInfo
        {
            public string Name { get; set; }
            public string Table { get; set; }
            public string Type { get; set; }
        }

        /// <summary>
        /// One key column of a constraint. Position orders the columns of composite keys, and the
        /// referenced fields are filled only for foreign keys and are otherwise left out of the
        /// XML.
        /// </summary>
        private class ConstraintColumnInfo
        {
            public string ColumnName { get; set; }
            public string Name { get; set; }
            public long Position { get; set; }
            public string ReferencedColumn { get; set; }
            public string ReferencedTable { get; set; }
            public string Table { get; set; }
        }

        /// <summary>
        /// One stored routine, which is not tied to any table and is exported in its own list.
        /// </summary>
        private class ProcedureInfo
        {
            public string Code { get; set; }
            public string DataType { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
        }

        /// <summary>
        /// One trigger, which is placed under its table using the Table value.
        /// </summary>
        private class TriggerInfo
        {
            public string Code { get; set; }
            public string Event { get; set; }
            public string Name { get; set; }
            public string Orientation { get; set; }
            public string Table { get; set; }
            public string Timing { get; set; }
        }

        /// <summary>
        /// One view, with its name and its definition text.
        /// </summary>
        private class ViewInfo
        {
            public string Code { get; set; }
            public string Name { get; set; }
        }
    }
}
