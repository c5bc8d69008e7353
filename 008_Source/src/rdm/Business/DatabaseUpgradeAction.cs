/*
 * Represents one database upgrade step: a SQL statement plus the schema version it brings the
 * database to. Execute opens a fresh connection for each attempt and replaces the data source's
 * database tag with the connection's database name. It then runs the script and records the
 * version through the data source, either inside one transaction or directly on the connection.
 * Failed attempts are logged and retried until the data source's retry limit is exceeded, and then
 * the last exception propagates.
 */
using System;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DatabaseUpgradeAction
    {
        public DatabaseUpgradeAction(string sql, int versionNumber)
        {
            Statement =  sql;
            VersionNumber = versionNumber;
            Enabled = true;
        }

        public bool AllowTransaction { get; set; }

        public bool SkipExecute { get; set; }

        public string Statement { get; private set; }

        public bool Enabled { get; set; }

        public string Token { get; set; }

        public int VersionNumber { get; private set; }

        public void Execute(DatabaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return;
            }

            // When skipping, the statement is not run at all; only the version number is recorded,
            // so the database is marked as upgraded.
            if (SkipExecute)
            {
                using (var connection = dataSource.CreateDbConnection(-1, false))
                {
                    connection.Open();
                    dataSource.UpgradeDatabaseVersion(VersionNumber, connection);
                } 
                return;
            }

            // The counter is incremented before each attempt and compared after a failure, which
            // gives MaxUpgradeRetry + 1 attempts. With a limit of 2, failures on attempts 1 and 2
            // are logged and retried, and a third failure rethrows. A negative limit runs no
            // attempt and throws nothing.
            int numberOfRetry = 0;

            while (numberOfRetry <= dataSource.MaxUpgradeRetry)
            {
                numberOfRetry++;
                using (var connection = dataSource.CreateDbConnection(-1, false))
                {
                    connection.Open();

                    // After trimming, a whitespace-only statement skips the script call but still
                    // records the version.
                    var query = Statement.Replace(DatabaseConnectionDataSource.DatabaseTag, connection.Database).Trim();

                    if (AllowTransaction)
                    {
                        IDbTransaction trans = connection.BeginTransaction();
                        try
                        {
                            if (!string.IsNullOrEmpty(query))
                            {
                                var i = dataSource.ExecuteScript(query, trans);
                            }
                            // The version update shares the transaction with the script, so both
                            // commit together or both are rolled back.
                            dataSource.UpgradeDatabaseVersion(VersionNumber, trans);
                            trans.Commit();
                            break;
                        }
                        catch (Exception ex)
                        {
                            DatabaseConnectionDataSource.Rollback(trans);

                            if (numberOfRetry > dataSource.MaxUpgradeRetry)
                            {
                                throw;
                            }

                            LogService.LogDebug(ex);
                        }
                    }
                    else
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(query))
                            {
                                var i = dataSource.ExecuteScript(query, connection);
                            }
                            // Without a transaction, the version is recorded only after the script
                            // returns, so a failed script leaves the version unchanged for the
                            // next attempt.
                            dataSource.UpgradeDatabaseVersion(VersionNumber, connection);
                            break;
                        }
                        catch (Exception ex)
                        {
                            if (numberOfRetry > dataSource.MaxUpgradeRetry)
                            {
                                throw;
                            }

                            LogService.LogDebug(query, DebugLevel.Error);
                            LogService.LogDebug(ex);
                        }
                    }
                }
            }
        }
    }
}
