/*
 * Reads and prepares the database-backed connection log for purging. GetDeleteCommandSQL builds
 * one parameterized statement over log entries dated on or before the filter date. The statement
 * is either a SELECT or a DELETE, each capped at 10000 rows, and can be narrowed to the current
 * repository. BackupLogs runs the SELECT form through the parent DatabaseConnectionDataSource and
 * writes the rows to an XML file, so a backup uses the same filter as the matching delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class DatabaseLogSubDataSource : LogSubDataSource
    {

        public DatabaseLogSubDataSource()
            : base()
        {
        }

        public override bool IsDeleteLogSupported
        {
            get
            { 
                return true;
            }
        }

        /// <summary>
        /// Returns false when offline, when the parent is not a DatabaseConnectionDataSource, or
        /// when writing the file is denied; a denial is also shown to the user. Other exceptions
        /// from the query or from WriteXml propagate to the caller.
        /// </summary>
        public override bool BackupLogs(DeleteConnectionLogFilter filter, string backupPath)
        {
            if (OfflineManager.IsOffline)
                return false;

            DatabaseConnectionDataSource database = Parent as DatabaseConnectionDataSource;
            if (database == null)
                return false;

            using (IDbConnection connection = database.CreateDbConnection(-1, false))
            {
                connection.Open();
                List<IDbDataParameter> parameters;
                string sql = GetDeleteCommandSQL(filter, database, true, out parameters);

                DataTable dt = database.GetData(sql, parameters.ToArray());
                try
                {
                    dt.WriteXml(backupPath);
                    return true;
                }
                catch (UnauthorizedAccessException e)
                {
                    UIService.ShowErrorMessage(e.Message, false);
                    return false;
                }
            }
        }

        /// <summary>
        /// Wraps a value in SQL LIKE wildcards, adding a % only where one is not already present.
        /// For example "abc" becomes "%abc%", and "%abc" with only endTag set becomes "%abc%". A
        /// null or empty value yields "%", unless both flags are false, in which case it yields an
        /// empty string.
        /// </summary>
        public virtual String LikeEscapeString(string value, bool startTag = true, bool endTag = true)
        {
            if (String.IsNullOrEmpty(value))
            {
                if (!(startTag || endTag))
                    return String.Empty;
                else
                    return "%";
            }

            if (startTag)
            {
                if (!value.StartsWith("%"))
                    value = "%" + value;
            }

            if (endTag)
            {
                if (!value.EndsWith("%"))
                    value = value + "%";
            }

            return value;
        }


        private string GetDeleteCommandSQL(DeleteConnectionLogFilter filter, DatabaseConnectionDataSource ds, bool getAllLogs, out List<IDbDataParameter> parameters)
        {
            // {0} receives the SELECT or DELETE verb and {1} the table prefix; the date bound is
            // part of every variant of the WHERE clause.
            string cmd = @"{0} [{1}ConnectionLog] WHERE ([Date] <= @Date)";

            string cmdWhere;
            if (getAllLogs)
            {
                cmdWhere = "SELECT TOP 10000 * FROM";
            }
            else
            {
                cmdWhere = "DELETE TOP (10000) FROM";
            }

            
            string sql = String.Format(cmd, cmdWhere, ds.SQLTablePrefix);

            parameters = new List<IDbDataParameter>();
            parameters.Add(ds.CreateParameter("@Date", filter.Date));


            // With every repository requested and administration logs included, only the date
            // bound applies.
            if (filter.AllRepositories && filter.IncludeAdministrationLogs)
                return sql;

            if (!filter.AllRepositories && ds.Security.IsRepositorySupported)
            {
                // The second appended line starts with {0}. When administration logs are included
                // it becomes "--", turning the administrator exclusion into a SQL comment so only
                // the repository match remains.
                sql = sql +
                        @" AND [RepositoryID] = @RepositoryID
                        {0} AND ([RepositoryID] != @DefaultRepositoryID OR [UserInfoID] NOT IN (SELECT [ID] FROM [{1}UserInfo] WHERE [IsAdministrator] = 1))";

                sql = string.Format(sql, filter.IncludeAdministrationLogs ? "--" : String.Empty, ds.SQLTablePrefix);
                parameters.Add(ds.CreateParameter("@DefaultRepositoryID", ConnectionDefinitionManager.DefaultRepositoryID.ToString()));
                // An empty or whitespace parent RepositoryID falls back to the default repository.
                parameters.Add(ds.CreateParameter("@RepositoryID", SubDataSource.ToDBGuid(String.IsNullOrWhiteSpace(Parent.RepositoryID) ? ConnectionDefinitionManager.DefaultRepositoryID.ToString() : Parent.RepositoryID)));
                return sql;
            }

            // Reached when all repositories are requested without administration logs, or when the
            // security layer does not support repositories. The appended condition is always true,
            // so rows are still limited only by date.
            return sql +
                    @" AND (1=1 OR 1=2)" + (filter.IncludeAdministrationLogs ? " " : @" -- ");
        }
    }
}
