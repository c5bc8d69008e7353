/*
 * Stores and queries connection logs, version history and sync logs in a SQLite database reached
 * through the parent data source, which supplies parameters, connections and query execution.
 * Reads build parameterised SQL against the ConnectionLog, History and ConnectionSyncLog tables
 * and turn the returned data into entities through LogConverterHelper. Writes insert or update
 * ConnectionLog rows, and the five InsertLog overloads share one positional INSERT statement.
 * History purges run in a transaction on their own connection, commit, then VACUUM the file on
 * that connection. Most members return early while OfflineManager reports offline. Most also catch
 * exceptions, log them and return an empty result, null or nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// SQLite Log implementation
    /// </summary>
    public class SQLiteLogSubDataSource : DatabaseLogSubDataSource
    {
        /// <summary>
        /// Log storage counts as supported only while SecurityProviderManager is not using its
        /// offline cache; the two version-history flags below follow the same rule, so all three
        /// switch together.
        /// </summary>
        public override bool IsSupported => !SecurityProviderManager.IsUsingOfflineCache;

        public override bool IsVersionHistoryDeleteSupported => !SecurityProviderManager.IsUsingOfflineCache;

        public override bool IsVersionHistorySupported => !SecurityProviderManager.IsUsingOfflineCache;

        /// <summary>
        /// Typed view of Parent that every query here goes through. The as cast yields null when
        /// Parent is another data source type, and any member that dereferences it then throws
        /// NullReferenceException.
        /// </summary>
        protected SQLiteConnectionDataSource DataSource => this.Parent as SQLiteConnectionDataSource;

        #region Public

        #region Cleaning and Pruning stuff

        /// <summary>
        /// Purges soft-deleted History rows whose DateDeleted is earlier than date. Unlike
        /// DeleteHistory(date), it leaves the Deleted_History table alone.
        /// </summary>
        public override void DeleteEntryHistory(DateTime date)
        {
            this.DeleteHistoryDB(date);
        }

        /// <summary>
        /// Removes every History row marked Deleted and empties Deleted_History, in one transaction
        /// followed by VACUUM.
        /// </summary>
        public override void DeleteHistory()
        {
            this.DeleteHistorySQL();
        }

        /// <summary>
        /// Removes the soft-deleted History rows of one connection only; Deleted_History is not
        /// touched on this path.
        /// </summary>
        public override void DeleteHistory(Guid connectionID)
        {
            DeleteHistorySQL(connectionID);
        }

        /// <summary>
        /// Removes soft-deleted History rows and Deleted_History rows older than date;
        /// DeleteHistorySQL shows the WHERE clause that results.
        /// </summary>
        public override void DeleteHistory(DateTime date)
        {
            DeleteHistorySQL(null, null, date);
        }

        /// <summary>
        /// Removes one soft-deleted history entry. Both the connection and the history ID must
        /// match, so an ID that belongs to another connection deletes nothing.
        /// </summary>
        public override void DeleteHistory(Guid connectionID, int historyID)
        {
            this.DeleteHistorySQL(connectionID, historyID);
        }

        #endregion

        #region Read

        public override string[] GetGroupNames()
        {
            // DISTINCT group names across all log rows. There is no offline check and no exception
            // handling here, so database errors reach the caller.
            return this.DataSource.GetDataStrings("SELECT DISTINCT GroupName FROM ConnectionLog", null);
        }

        /// <summary>
        /// Returns the connection's history entries, newest DateCopy first. When offline, or on any
        /// failure, the result is an empty array rather than null, and the error is logged.
        /// </summary>
        public override ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            if (OfflineManager.IsOffline)
                return new ConnectionHistoryEntity[] { };

            var parameter = new List<IDbDataParameter>();
            parameter.Add(DataSource.CreateParameter("@connectionID", connectionID));

            try
            {
                return LogConverterHelper.ToConnectionHistoryEntities(
                    this.DataSource.GetData("SELECT * FROM History WHERE ConnectionID = @connectionID ORDER BY DateCopy DESC",
                        parameter.ToArray()));
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
                return new ConnectionHistoryEntity[] { };
            }
        }

        /// <summary>
        /// Fetches one history entry's Data column and decrypts it with the security provider,
        /// keyed by the parent data source and connectionID. A missing row or an empty value yields
        /// null without calling Decrypt. When offline or on failure the result is also null, and
        /// errors are logged silently.
        /// </summary>
        public override string GetHistoryData(Guid connectionID, int historyID)
        {
            if (OfflineManager.IsOffline)
                return null;

            var parameter = new List<IDbDataParameter>();
            parameter.Add(DataSource.CreateParameter("@ID", historyID));
            parameter.Add(DataSource.CreateParameter("@connectionID", connectionID));

            try
            {
                // Both ID and ConnectionID are bound, so an ID belonging to another connection
                // finds no row and the method returns null.
                var encryptedData = this.DataSource.ExecuteScalar<string>(
                            "SELECT Data FROM History WHERE ID = @ID AND ConnectionID = @connectionID",
                            parameter.ToArray());

                return string.IsNullOrEmpty(encryptedData) ? null
                : SecurityProviderManager.Provider.Decrypt(Parent, connectionID, encryptedData);
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
                return null;
            }
        }

        /// <summary>
        /// Lists every soft-deleted history entry across all connections, ordered by ConnectionID
        /// and then newest DateCopy first, so each connection's entries sit together. The Deleted
        /// flag is bound as the string "1", the same way the purge methods bind it.
        /// </summary>
        public override ConnectionHistoryEntity[] GetHistoryDeleted()
        {
            if (OfflineManager.IsOffline)
                return new ConnectionHistoryEntity[] { };

            var parameter = new List<IDbDataParameter>();
            parameter.Add(DataSource.CreateParameter("@Deleted", "1"));

            try
            {
                return LogConverterHelper.ToConnectionHistoryEntities(
                    this.DataSource.GetData("SELECT * FROM History WHERE History.Deleted = @Deleted ORDER BY ConnectionID, DateCopy DESC",
                        parameter.ToArray()));
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
                return new ConnectionHistoryEntity[] { };
            }
        }

        /// <summary>
        /// Builds the WHERE clause from whichever filter fields are set, adding one predicate and
        /// one parameter per field, then reads ConnectionLog rows newest StartDateTime first. IDs,
        /// dates and names use exact comparisons; the free-text fields use LIKE.
        /// </summary>
        public override ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            if (OfflineManager.IsOffline)
                return new ConnectionLogEntity[] { };

            List<string> predicates = new List<string>();
            List<IDbDataParameter> args = new List<IDbDataParameter>();

            // Nullable fields are tested against null and then unwrapped with .Value, so a field
            // that is set always binds a real value, never a null parameter.
            if (filter.ConnectionID != null)
            {
                predicates.Add("ConnectionID = @connectionID");
                args.Add(DataSource.CreateParameter("@connectionID", filter.ConnectionID.Value));
            }
            if (filter.StartDate != null)
            {
                predicates.Add("StartDateTime >= @startdate");
                args.Add(DataSource.CreateParameter("@startdate", filter.StartDate.Value));
            }
            // Both local-date bounds compare StartDateTime, so a session is judged by when it
            // started. With EndDate set, a session that began before EndDate but ended after it
            // still matches. The UTC bounds below apply the same rule to StartDateTimeUTC.
            if (filter.EndDate != null)
            {
                predicates.Add("StartDateTime <= @enddate");
                args.Add(DataSource.CreateParameter("@enddate", filter.EndDate.Value));
            }

            if (filter.StartDateUTC != null)
            {
                predicates.Add("StartDateTimeUTC >= @startdateutc");
                args.Add(DataSource.CreateParameter("@startdateutc", filter.StartDateUTC.Value));
            }
            if (filter.EndDateUTC != null)
            {
                predicates.Add("StartDateTimeUTC <= @enddateutc");
                args.Add(DataSource.CreateParameter("@enddateutc", filter.EndDateUTC.Value));
            }

            // String fields count as set only when non-empty, so an empty string adds no predicate
            // instead of matching only empty columns.
            if (!string.IsNullOrEmpty(filter.UserName))
            {
                predicates.Add("Username = @Username");
                args.Add(DataSource.CreateParameter("@Username", filter.UserName));
            }
            if (!string.IsNullOrEmpty(filter.MachineName))
            {
                predicates.Add("MachineName = @MachineName");
                args.Add(DataSource.CreateParameter("@MachineName", filter.MachineName));
            }
            if (!string.IsNullOrEmpty(filter.ConnectionName))
            {
                predicates.Add("ConnectionName = @ConnectionName");
                args.Add(DataSource.CreateParameter("@ConnectionName", filter.ConnectionName));
            }
            if (!string.IsNullOrEmpty(filter.LoggedUserName))
            {
                predicates.Add("LoggedUserName = @LoggedUserName ");
                args.Add(DataSource.CreateParameter("@LoggedUserName", filter.LoggedUserName));
            }
            // These text fields go through LikeEscapeString and match with LIKE. Backslash is
            // declared as the escape character in the SQL, so the escaped value is read with that
            // convention.
            if (!string.IsNullOrEmpty(filter.GroupName))
            {
                predicates.Add("GroupName LIKE @GroupName ESCAPE '\\'");
                args.Add(DataSource.CreateParameter("@GroupName", LikeEscapeString(filter.GroupName, true, true)));
            }

            if (!string.IsNullOrEmpty(filter.Message))
            {
                predicates.Add("Message LIKE @Message ESCAPE '\\'");
                args.Add(DataSource.CreateParameter("@Message", LikeEscapeString(filter.Message, true, true)));
            }
            if (!string.IsNullOrEmpty(filter.Comment))
            {
                predicates.Add("Comment LIKE @Comment ESCAPE '\\'");
                args.Add(DataSource.CreateParameter("@Comment", LikeEscapeString(filter.Comment, true, true)));
            }

            if (!string.IsNullOrEmpty(filter.Prompt))
            {
                predicates.Add("Prompt LIKE @Prompt ESCAPE '\\'");
                args.Add(DataSource.CreateParameter("@Prompt", LikeEscapeString(filter.Prompt, true, true)));
            }
            if (!string.IsNullOrEmpty(filter.ClosePrompt))
            {
                predicates.Add("ClosePrompt LIKE @ClosePrompt ESCAPE '\\'");
                args.Add(DataSource.CreateParameter("@ClosePrompt", LikeEscapeString(filter.ClosePrompt, true, true)));
            }

            try
            {
                // With no predicate the method returns nothing instead of the whole table: a
                // filter whose fields are all null or empty yields an empty array. This check
                // comes after the parameters are built, and those parameters are then simply
                // discarded.
                if (predicates.Count == 0)
                    return new ConnectionLogEntity[0];

                // BuildPredicates turns the collected predicates into the WHERE body. args holds
                // the matching named parameters in the order they were added.
                return LogConverterHelper.ToConnectionLogEntities(this.DataSource.GetData(String.Format("SELECT * FROM ConnectionLog WHERE {0} ORDER BY StartDateTime DESC",
                    DatabaseConnectionDataSource.BuildPredicates(predicates)),
                    args.ToArray()));
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
                return new ConnectionLogEntity[] { };
            }
        }

        public override string[] GetMachineNames()
        {
            // DISTINCT machine names from ConnectionLog. Like GetGroupNames, it skips the offline
            // check and lets exceptions through.
            return this.DataSource.GetDataStrings("SELECT DISTINCT MachineName FROM ConnectionLog", null);
        }

        /// <summary>
        /// Lists the connection's Opened rows since the cutoff that no closing row points back to.
        /// A row counts as closing when its MessageType is 3 or 6 and its SupportClose equals the
        /// opened row's ID. Results come oldest first by StartDateTime.
        /// </summary>
        public override ConnectionLogEntity[] GetOpenedConnectionInfo(Guid connectionID)
        {
            if (OfflineManager.IsOffline)
                return new ConnectionLogEntity[] { };

            // The cutoff is seven days before now, passed through DateUtils.GetStartOfDay. The
            // comparison is a strict >, so a row starting exactly at the cutoff is excluded.
            var arguments = new[]
            {
                DataSource.CreateParameter("@messageType", (int) ConnectionLogMessage.Opened),
                DataSource.CreateParameter("@connectionID", connectionID),
                DataSource.CreateParameter("@startdate", DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7)))
            };

            try
            {
                return LogConverterHelper.ToConnectionLogEntities(this.DataSource.GetData(
                    "SELECT * FROM ConnectionLog AS log " +
                    "WHERE log.messageType = @messageType AND log.ConnectionID = @connectionID AND log.StartDateTime > @startdate " +
                    "AND NOT EXISTS ( " +
                    "SELECT ID FROM ConnectionLog AS close WHERE (close.MessageType = 3 OR close.messageType = 6) " +
                    "AND close.SupportClose = log.ID) ORDER BY log.StartDateTime",
                    arguments));
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
                return new ConnectionLogEntity[] { };
            }
        }

        /// <summary>
        /// Retrieves only opened connection from the last week
        /// </summary>
        /// <returns></returns>
        public override ConnectionLogEntity[] GetOpenedConnections()
        {
            // Runs the same query as GetOpenedConnectionInfo without the ConnectionID condition,
            // so it covers every connection. On failure it returns null rather than an empty
            // array, so callers must check for null.
            if (OfflineManager.IsOffline)
                return new ConnectionLogEntity[] { };

            var arguments = new[]
            {
                DataSource.CreateParameter("@messageType", (int) ConnectionLogMessage.Opened),
                DataSource.CreateParameter("@startdate", DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7)))
            };

            //All openned connection without a close information in the query for support
            try
            {
                return LogConverterHelper.ToConnectionLogEntities(this.DataSource.GetData(
                    "SELECT * FROM ConnectionLog AS log " +
                    "WHERE log.messageType = @messageType AND log.StartDateTime > @startdate " +
                    "AND NOT EXISTS ( " +
                    "SELECT ID FROM ConnectionLog AS close WHERE (close.messageType = 3 OR close.messageType = 6) " +
                    "AND close.SupportClose = log.ID) ORDER BY log.StartDateTime",
                    arguments));
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
                return null;
            }
        }

        /// <summary>
        /// Queries ConnectionSyncLog with optional filters. A null filter returns an empty array,
        /// and a filter with nothing set returns every row. There is no offline check and no try,
        /// so query errors reach the caller.
        /// </summary>
        public override LogMessageEntity[] GetServerLogs(LogServerFilter filter)
        {
            if (filter == null)
                return new LogMessageEntity[0];

            var query = new List<string>();
            var arguments = new List<IDbDataParameter>();

            // Category and MessageType are bound as integer-typed parameters, with the value
            // assigned after the parameter is created.
            if (filter.Category != null)
            {
                query.Add("Category = @Category");
                var parameter = DataSource.CreateParameter("@Category", SqlDbType.Int);
                parameter.Value = filter.Category.Value;
                arguments.Add(parameter);
            }
            if (filter.MessageType != null)
            {
                query.Add("MessageType = @MessageType");
                var parameter = DataSource.CreateParameter("@MessageType", SqlDbType.Int);
                parameter.Value = filter.MessageType.Value;
                arguments.Add(parameter);
            }

            // UserName and Text become substring matches. A value with no % gets one added at each
            // end, so admin becomes %admin%. A value that already contains % anywhere, such as
            // ad%, is passed unchanged, and the caller's own wildcards decide the match.
            if (!string.IsNullOrEmpty(filter.UserName))
            {
                query.Add("UserName LIKE @UserName ESCAPE '\\'");
                var parameter = DataSource.CreateParameter("@UserName", SqlDbType.NVarChar);
                string username = filter.UserName;
                if (!username.Contains("%"))
                {
                    if (!username.StartsWith("%"))
                        username = "%" + username;
                    if (!username.EndsWith("%"))
                        username = username + "%";
                }
                parameter.Value = username;
                arguments.Add(parameter);
            }
            if (!string.IsNullOrEmpty(filter.Text))
            {
                query.Add("Text LIKE @Text ESCAPE '\\'");
                var parameter = DataSource.CreateParameter("@Text", SqlDbType.NVarChar);
                string text = filter.Text;
                if (!text.Contains("%"))
                {
                    if (!text.StartsWith("%"))
                        text = "%" + text;
                    if (!text.EndsWith("%"))
                        text = text + "%";
                }
                parameter.Value = text;
                arguments.Add(parameter);
            }
            // FromDate is exclusive. ToDate is widened by one day minus one millisecond: a ToDate
            // at midnight becomes 23:59:59.999 of that same day, so the strict < admits everything
            // logged that day. A ToDate of 12:00 would instead reach 11:59:59.999 on the next day.
            // With both dates set, one predicate carries both bounds.
            if (filter.FromDate != null && filter.ToDate != null)
            {
                query.Add("Log_DateTime > @FromDate AND Log_DateTime < @ToDateTime");
                var parameter = DataSource.CreateParameter("@FromDate", SqlDbType.DateTime);
                parameter.Value = filter.FromDate.Value;
                arguments.Add(parameter);
                parameter = DataSource.CreateParameter("@ToDateTime", SqlDbType.DateTime);
                parameter.Value = filter.ToDate.Value.AddDays(1).AddMilliseconds(-1);
                arguments.Add(parameter);
            }
            else if (filter.FromDate != null)
            {
                query.Add("Log_DateTime > @FromDate");
                var parameter = DataSource.CreateParameter("@FromDate", SqlDbType.DateTime);
                parameter.Value = filter.FromDate.Value;
                arguments.Add(parameter);
            }
            else if (filter.ToDate != null)
            {
                query.Add("Log_DateTime < @ToDateTime");
                var parameter = DataSource.CreateParameter("@ToDateTime", SqlDbType.DateTime);
                parameter.Value = filter.ToDate.Value.AddDays(1).AddMilliseconds(-1);
                arguments.Add(parameter);
            }


            string execute = "SELECT * FROM ConnectionSyncLog";

            // Aggregate with no seed throws on an empty list, so the WHERE clause is appended only
            // when at least one filter produced a predicate. The predicates are joined with AND.
            if (query.Count > 0)
            {
                execute = string.Format("{0} WHERE {1}", execute, query.Aggregate((f, s) => f + " AND " + s));
            }

            return LogConverterHelper.ToLogMessageEntities(this.DataSource.GetData(execute, arguments.ToArray()));
        }

        public override string[] GetUserNames()
        {
            // Combines both user-name columns. UNION removes duplicates across the two selects, so
            // a name stored as Username in one row and as LoggedUserName in another appears once.
            return this.DataSource.GetDataStrings("SELECT DISTINCT Username FROM ConnectionLog UNION " +
                                                "SELECT DISTINCT LoggedUserName FROM ConnectionLog", null);

        }
        #endregion

        /// <summary>
        /// Update closed information status
        /// </summary>
        /// <param name="info"></param>
        public override void LogConnectionClosed(LogConnectionClosedInfo info)
        {
            // Updates the ConnectionLog row whose ID matches info.ResultID with end times, close
            // details and active time. When offline, or when info is null, nothing is written.
            if (OfflineManager.IsOffline || info == null)
                return;

            object realUserName = DBNull.Value;
            object realUserDate = DBNull.Value;

            // When CloseMode is Undefined, CloseDateTimeReal and CloseUserNameReal are written as
            // DBNull. Any other mode stores the current Windows user name and info.StartDateTime.
            if (info.CloseMode != LogConnectionClosedMode.Undefined)
            {
                realUserName = SecurityManager.CurrentWindowsUserName;
                realUserDate = info.StartDateTime;
            }

            // The parameter array is built outside the try, so a ResultID that new Guid cannot
            // parse throws to the caller instead of being logged.
            var arguments = new[]
            {
                DataSource.CreateParameter("@EndDateTime", info.EndDateTime),
                DataSource.CreateParameter("@EndDateTimeUTC", info.EndDateTimeUtc),
                DataSource.CreateParameter("@CloseDateTimeReal", realUserDate),
                DataSource.CreateParameter("@CloseUserNameReal", realUserName),
                DataSource.CreateParameter("@CloseMode", info.CloseMode),
                DataSource.CreateParameter("@ClosePrompt", info.ClosePrompt),
                DataSource.CreateParameter("@Cost", info.ActiveTime),
                DataSource.CreateParameter("@ID", new Guid(info.ResultID)),
            };

            try
            {
                // The affected-row count is not checked, so an ID with no matching row completes
                // silently.
                var result = DataSource.ExecuteNonQuery(
                    "UPDATE ConnectionLog SET EndDateTime = @EndDateTime, EndDateTimeUTC = @EndDateTimeUTC, CloseDateTimeReal = @CloseDateTimeReal, " +
                    "CloseUserNameReal = @CloseUserNameReal, CloseMode = @CloseMode, ClosePrompt = @ClosePrompt, Cost = @Cost " +
                    "WHERE ID = @ID",
                    arguments);
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }
        }

        /// <summary>
        /// Log connection information
        /// </summary>
        /// <param name="connectionLog"></param>
        public override void UpdateLog(ConnectionLogEntity connectionLog)
        {
            // Writes back only Status, Comment and ClosePrompt of the row identified by
            // connectionLog.ID; other columns stay as inserted. When offline, or when the entity
            // is null, nothing happens, and database errors are logged silently.
            if (OfflineManager.IsOffline || connectionLog == null)
                return;

            var arguments = new[]
            {
                DataSource.CreateParameter("@Status", connectionLog.Status),
                DataSource.CreateParameter("@Comment", connectionLog.Comment),
                DataSource.CreateParameter("@ClosePrompt", connectionLog.ClosePrompt),
                DataSource.CreateParameter("@ID", connectionLog.ID),
            };

            try
            {
                this.DataSource.ExecuteNonQuery(
                    "UPDATE ConnectionLog SET Status = @Status, Comment = @Comment, ClosePrompt = @ClosePrompt " +
                    "WHERE ID = @ID",
                    arguments);
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }
        }
        #endregion

        #region Private

        /// <summary>
        /// Deletes soft-deleted History rows older than date in a transaction on a dedicated
        /// connection, then compacts the file. A null date returns before any connection is opened.
        /// </summary>
        private void DeleteHistoryDB(DateTime? date = null)
        {
            if (OfflineManager.IsOffline)
                return;

            if (!date.HasValue)
                return;

            // The connection belongs to this using block, so it is closed when the block exits,
            // after VACUUM.
            using (var connection = DataSource.CreateDbConnection(-1, false))
            {
                connection.Open();

                var transaction = connection.BeginTransaction();
                try
                {
                    DataSource.ExecuteNonQuery(
                            "DELETE FROM History WHERE Deleted = @Deleted AND DateDeleted < @DateDeleted",
                            transaction,
                            new[]
                            {
                                DataSource.CreateParameter("@DateDeleted", date),
                                DataSource.CreateParameter("@Deleted", "1"),

                            },
                            -1);

                    // Commit comes before VACUUM because SQLite refuses VACUUM inside an open
                    // transaction. VACUUM then rebuilds the file on the same connection, so the
                    // space freed by the delete is returned.
                    transaction.Commit();

                    DataSource.ExecuteNonQuery("VACUUM", connection, null, -1);
                }
                catch (Exception e)
                {
                    // An error from the delete, the commit or VACUUM is handed to the shared
                    // Rollback helper and logged at debug level only.
                    DatabaseConnectionDataSource.Rollback(transaction);
                    LogManager.LogDebug(e);
                }

            }

        }

        /// <summary>
        /// Single routine behind the DeleteHistory overloads. The query always starts from Deleted
        /// = 1, so only soft-deleted history is removed, and conditions are appended for the
        /// arguments given. Related Deleted_History rows are deleted on the same transaction, so
        /// both tables commit together.
        /// </summary>
        private void DeleteHistorySQL(Guid? connectionID = null, int? ID = null, DateTime? date = null)
        {
            if (OfflineManager.IsOffline)
                return;

            using (var connection = DataSource.CreateDbConnection(-1, false))
            {
                connection.Open();

                var transaction = connection.BeginTransaction();
                try
                {
                    var arguments = new List<IDbDataParameter>();

                    var query = "DELETE FROM History WHERE Deleted = 1";
                    var separator = " AND ";

                    // Case with no arguments (DeleteHistory()): the query becomes DELETE FROM
                    // History WHERE Deleted = 1 AND Deleted = @Deleted, with @Deleted bound to
                    // "1". Deleted_History is emptied first; a failure there is logged, and the
                    // History delete still proceeds.
                    if (!connectionID.HasValue)
                    {
                        if (!ID.HasValue)
                        {
                            if (!date.HasValue)
                            {
                                query += separator;
                                query += "Deleted = @Deleted";
                                separator = " AND ";
                                arguments.Add(DataSource.CreateParameter("@Deleted", "1"));

                                // delete pur et simple
                                try
                                {
                                    DataSource.ExecuteNonQuery("DELETE FROM Deleted_History", transaction);
                                }
                                catch (Exception e)
                                {
                                    LogManager.LogSilentError(e);
                                }
                            }
                        }
                    }

                    // Example: a connectionID plus ID 5 gives DELETE FROM History WHERE Deleted =
                    // 1 AND ConnectionID = @connectionID AND ID = @ID, with no change to
                    // Deleted_History.
                    if (connectionID.HasValue)
                    {
                        query += separator;
                        query += "ConnectionID = @connectionID";
                        separator = " AND ";

                        arguments.Add(DataSource.CreateParameter("@connectionID", connectionID.Value));
                    }
                    if (ID.HasValue)
                    {
                        query += separator;
                        query += "ID = @ID";

                        arguments.Add(DataSource.CreateParameter("@ID", ID.Value));
                    }
                    // Date case: without a connection, this adds the Deleted parameter and deletes
                    // Deleted_History rows older than date. With or without a connection,
                    // DateDeleted < @DateDeleted is appended. For DeleteHistory(date) the final
                    // clause is Deleted = 1 AND Deleted = @Deleted AND DateDeleted < @DateDeleted.
                    if (date.HasValue)
                    {
                        if (!connectionID.HasValue)
                        {
                            query += separator;
                            query += "Deleted = @Deleted";
                            separator = " AND ";
                            arguments.Add(DataSource.CreateParameter("@Deleted", "1"));

                            try
                            {
                                DataSource.ExecuteNonQuery("DELETE FROM Deleted_History WHERE DateDeleted < @DateDeleted", transaction, new[]
                                {
                                    DataSource.CreateParameter("@DateDeleted", date.Value),

                                }, -1);
                            }
                            catch (Exception e)
                            {
                                LogManager.LogSilentError(e);
                            }
                        }

                        // The comparison is strict, so a row deleted exactly at date survives, in
                        // History as in Deleted_History.
                        query += separator;
                        query += "DateDeleted < @DateDeleted";

                        arguments.Add(DataSource.CreateParameter("@DateDeleted", date.Value));

                    }

                    // The delete, the commit and VACUUM share this inner try. Their failures are
                    // logged silently here and do not reach the outer catch, so the outer Rollback
                    // runs only for errors raised while the query and its parameters are being
                    // built.
                    try
                    {
                        var result = DataSource.ExecuteNonQuery(query, transaction, arguments.ToArray(), -1);
                        transaction.Commit();
                        // As in DeleteHistoryDB, VACUUM follows the commit and runs outside the
                        // transaction on the same connection.
                        DataSource.ExecuteNonQuery("VACUUM", connection, null, -1);
                    }
                    catch (Exception e)
                    {
                        LogManager.LogSilentError(e);
                    }
                }
                catch
                {
                    DatabaseConnectionDataSource.Rollback(transaction);
                }

            }

        }
        #endregion

        #region Overrides

        /// <summary>
        /// Generic insert: writes one ConnectionLog row with a new random ID and the caller's
        /// message type, including the end times from info. conn and GetSecurityGoup(conn) are
        /// evaluated before the try, so info.Connection must not be null, or the exception reaches
        /// the caller.
        /// </summary>
        protected override void InsertLog(LogConnectionInfo info, ConnectionLogMessage connectionLogMessage)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            var conn = info.Connection;
            var securityGroup = GetSecurityGoup(conn);

            // Values follow the column order of Connection_Log_Insert, whose unnamed ?
            // placeholders are matched by position, so inserting or reordering an entry here
            // shifts every later column. ToDBString wraps the free-text values, and fields with no
            // value for this kind of entry are DBNull.
            var arguments = new[]
            {
                DataSource.CreateParameter("@ID", Guid.NewGuid()),
                DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName)),
                DataSource.CreateParameter("@MachineName",  ToDBString(Environment.MachineName)),
                DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                DataSource.CreateParameter("@MessageType", connectionLogMessage),
                DataSource.CreateParameter("@ConnectionName", ToDBString(GetConnectionName(conn))),
                DataSource.CreateParameter("@ConnectionTypeName", ToDBString(conn.ConnectionTypeName)),
                DataSource.CreateParameter("@ConnectionID", conn.ID),
                DataSource.CreateParameter("@ConnectionUserName", ToDBString(info.Connection[info.Connection.ConnectionType].CredentialConnection.GenericUserName)),
                DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("@EndDateTime", info.EndDateTime),
                DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("@EndDateTimeUTC", info.EndDateTimeUtc),
                DataSource.CreateParameter("@GroupName", ToDBString(GetConnectionGroup(conn))),
                DataSource.CreateParameter("@CustomerID", DBNull.Value),
                DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                DataSource.CreateParameter("@LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName)),
                DataSource.CreateParameter("@Prompt", DBNull.Value),
                DataSource.CreateParameter("@SecurityGroup", securityGroup),
                DataSource.CreateParameter("@Cost", DBNull.Value),
                DataSource.CreateParameter("@Data",DBNull.Value),
                DataSource.CreateParameter("@UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("@SupportClose", false),
                DataSource.CreateParameter("@CloseMode", DBNull.Value),
                DataSource.CreateParameter("@OpenMode", DBNull.Value),
                DataSource.CreateParameter("@HostName", conn.HostExpanded),
                DataSource.CreateParameter("@Application", Kernel.ApplicationService.ApplicationName),
                DataSource.CreateParameter("@Version", Kernel.ApplicationService.Version),
                DataSource.CreateParameter("@IsEmbedded", DBNull.Value)
            };

            try
            {
                DataSource.ExecuteNonQuery(Connection_Log_Insert, arguments);
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }
        }

        /// <summary>
        /// VPN-closed entry: same row shape as the generic insert, with the message type fixed to
        /// VPNClosed and both end times taken from info.
        /// </summary>
        protected override void InsertLog(LogVPNClosedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            var conn = info.Connection;
            var securityGroup = GetSecurityGoup(conn);


            var arguments = new[]
            {
                DataSource.CreateParameter("@ID", Guid.NewGuid()),
                DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName)),
                DataSource.CreateParameter("@MachineName",  ToDBString(Environment.MachineName)),
                DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                DataSource.CreateParameter("@MessageType", ConnectionLogMessage.VPNClosed),
                DataSource.CreateParameter("@ConnectionName", ToDBString(GetConnectionName(conn))),
                DataSource.CreateParameter("@ConnectionTypeName", ToDBString(conn.ConnectionTypeName)),
                DataSource.CreateParameter("@ConnectionID", conn.ID),
                DataSource.CreateParameter("@ConnectionUserName", ToDBString(info.Connection[info.Connection.ConnectionType].CredentialConnection.GenericUserName)),
                DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("@EndDateTime", info.EndDateTime),
                DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("@EndDateTimeUTC", info.EndDateTimeUtc),
                DataSource.CreateParameter("@GroupName", ToDBString(GetConnectionGroup(conn))),
                DataSource.CreateParameter("@CustomerID", DBNull.Value),
                DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                DataSource.CreateParameter("@LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName)),
                DataSource.CreateParameter("@Prompt", DBNull.Value),
                DataSource.CreateParameter("@SecurityGroup", securityGroup),
                DataSource.CreateParameter("@Cost", DBNull.Value),
                DataSource.CreateParameter("@Data",DBNull.Value),
                DataSource.CreateParameter("@UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("@SupportClose", false),
                DataSource.CreateParameter("@CloseMode", DBNull.Value),
                DataSource.CreateParameter("@OpenMode", DBNull.Value),
                DataSource.CreateParameter("@HostName", conn.HostExpanded),
                DataSource.CreateParameter("@Application", Kernel.ApplicationService.ApplicationName),
                DataSource.CreateParameter("@Version", Kernel.ApplicationService.Version),
                DataSource.CreateParameter("@IsEmbedded", DBNull.Value)
            };

            try
            {
                DataSource.ExecuteNonQuery(Connection_Log_Insert, arguments);
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }
        }

        /// <summary>
        /// VPN-opened entry with message type VPNOpened. Both end times are left DBNull, and
        /// ConnectionUserName comes from the credentials of the connection's own type.
        /// </summary>
        protected override void InsertLog(LogVPNOpenedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            var conn = info.Connection;
            var securityGroup = GetSecurityGoup(conn);

            var arguments = new[]
            {
                DataSource.CreateParameter("@ID", Guid.NewGuid()),
                DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName)),
                DataSource.CreateParameter("@MachineName",  ToDBString(Environment.MachineName)),
                DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                DataSource.CreateParameter("@MessageType", ConnectionLogMessage.VPNOpened),
                DataSource.CreateParameter("@ConnectionName", ToDBString(GetConnectionName(conn))),
                DataSource.CreateParameter("@ConnectionTypeName", ToDBString(conn.ConnectionTypeName)),
                DataSource.CreateParameter("@ConnectionID", conn.ID),
                DataSource.CreateParameter("@ConnectionUserName", ToDBString(info.Connection[info.Connection.ConnectionType].CredentialConnection.GenericUserName)),
                DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("@EndDateTime", DBNull.Value),
                DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("@EndDateTimeUTC", DBNull.Value),
                DataSource.CreateParameter("@GroupName", ToDBString(GetConnectionGroup(conn))),
                DataSource.CreateParameter("@CustomerID", DBNull.Value),
                DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                DataSource.CreateParameter("@LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName)),
                DataSource.CreateParameter("@Prompt", DBNull.Value),
                DataSource.CreateParameter("@SecurityGroup", securityGroup),
                DataSource.CreateParameter("@Cost", DBNull.Value),
                DataSource.CreateParameter("@Data",DBNull.Value),
                DataSource.CreateParameter("@UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("@SupportClose", false),
                DataSource.CreateParameter("@CloseMode", DBNull.Value),
                DataSource.CreateParameter("@OpenMode", DBNull.Value),
                DataSource.CreateParameter("@HostName", conn.HostExpanded),
                DataSource.CreateParameter("@Application", Kernel.ApplicationService.ApplicationName),
                DataSource.CreateParameter("@Version", Kernel.ApplicationService.Version),
                DataSource.CreateParameter("@IsEmbedded", DBNull.Value)
            };

            try
            {
                // The returned row count is not inspected; failures are only logged silently.
                var numRows = this.DataSource.ExecuteNonQuery(Connection_Log_Insert, arguments);
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }
        }

        protected override void InsertLog(LogConnectionOpenedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            if (info.Connection == null)
                return;

            var conn = info.Connection;
            var securityGroup = GetSecurityGoup(conn);


            // ConnectionUserName comes from info.ConnectionUserName through the ToDBString
            // overload that takes 256, not from the connection's credentials as in the other
            // overloads.
            var arguments = new[]
            {
                DataSource.CreateParameter("@ID", info.ResultID),
                DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName)),
                DataSource.CreateParameter("@MachineName",  ToDBString(Environment.MachineName)),
                DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                DataSource.CreateParameter("@MessageType", ConnectionLogMessage.Opened),
                DataSource.CreateParameter("@ConnectionName", ToDBString(GetConnectionName(conn))),
                DataSource.CreateParameter("@ConnectionTypeName", ToDBString(conn.ConnectionTypeName)),
                DataSource.CreateParameter("@ConnectionID", conn.ID),
                DataSource.CreateParameter("@ConnectionUserName", ToDBString(info.ConnectionUserName,256)),
                DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("@EndDateTime", DBNull.Value),
                DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("@EndDateTimeUTC", DBNull.Value),
                DataSource.CreateParameter("@GroupName", ToDBString(GetConnectionGroup(conn))),
                DataSource.CreateParameter("@CustomerID", DBNull.Value),
                DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                DataSource.CreateParameter("@LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName)),
                DataSource.CreateParameter("@Prompt", ToDBString(info.Prompt)),
                DataSource.CreateParameter("@SecurityGroup", securityGroup),
                DataSource.CreateParameter("@Cost", DBNull.Value),
                DataSource.CreateParameter("@Data",DBNull.Value),
                DataSource.CreateParameter("@UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("@SupportClose", info.SupportClose),
                DataSource.CreateParameter("@CloseMode", DBNull.Value),

                // workaround to a set default on a database column with nullable value is not possible
                // by forcing the value to be not null we get the benefit of the default value (1) if an old version of a DLL connect itself to the database
                DataSource.CreateParameter("@OpenMode", (int)info.OpenConnectionMode),

                DataSource.CreateParameter("@HostName", conn.HostExpanded),
                DataSource.CreateParameter("@Application", Kernel.ApplicationService.ApplicationName),
                DataSource.CreateParameter("@Version", Kernel.ApplicationService.Version),
                DataSource.CreateParameter("@IsEmbedded", info.IsEmbedded)
            };

            try
            {
                var numRows = this.DataSource.ExecuteNonQuery(Connection_Log_Insert, arguments);
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }
        }

        /// <summary>
        /// Entry with message type MacroScriptToolExecution. The end times, Prompt and IsEmbedded
        /// are DBNull, and SupportClose is false, as in the VPN overloads.
        /// </summary>
        protected override void InsertLog(LogMacroScriptToolExecutionInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            var conn = info.Connection;
            var securityGroup = GetSecurityGoup(conn);


            var arguments = new[]
            {
                DataSource.CreateParameter("@ID", Guid.NewGuid()),
                DataSource.CreateParameter("@Username", ToDBString(SecurityManager.CurrentWindowsUserName)),
                DataSource.CreateParameter("@MachineName",  ToDBString(Environment.MachineName)),
                DataSource.CreateParameter("@Message", ToDBString(info.Message)),
                DataSource.CreateParameter("@MessageType", ConnectionLogMessage.MacroScriptToolExecution),
                DataSource.CreateParameter("@ConnectionName", ToDBString(GetConnectionName(conn))),
                DataSource.CreateParameter("@ConnectionTypeName", ToDBString(conn.ConnectionTypeName)),
                DataSource.CreateParameter("@ConnectionID", conn.ID),
                DataSource.CreateParameter("@ConnectionUserName", ToDBString(info.Connection[info.Connection.ConnectionType].CredentialConnection.GenericUserName)),
                DataSource.CreateParameter("@StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("@EndDateTime", DBNull.Value),
                DataSource.CreateParameter("@StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("@EndDateTimeUTC", DBNull.Value),
                DataSource.CreateParameter("@GroupName", ToDBString(GetConnectionGroup(conn))),
                DataSource.CreateParameter("@CustomerID", DBNull.Value),
                DataSource.CreateParameter("@Comment", ToDBString(info.Comment)),
                DataSource.CreateParameter("@LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName)),
                DataSource.CreateParameter("@Prompt", DBNull.Value),
                DataSource.CreateParameter("@SecurityGroup", securityGroup),
                DataSource.CreateParameter("@Cost", DBNull.Value),
                DataSource.CreateParameter("@Data",DBNull.Value),
                DataSource.CreateParameter("@UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("@SupportClose", false),
                DataSource.CreateParameter("@CloseMode", DBNull.Value),
                DataSource.CreateParameter("@OpenMode", DBNull.Value),
                DataSource.CreateParameter("@HostName", conn.HostExpanded),
                DataSource.CreateParameter("@Application", Kernel.ApplicationService.ApplicationName),
                DataSource.CreateParameter("@Version", Kernel.ApplicationService.Version),
                DataSource.CreateParameter("@IsEmbedded", DBNull.Value)
            };

            try
            {
                DataSource.ExecuteNonQuery(Connection_Log_Insert, arguments);
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }
        }

        #endregion

        /// <summary>
        /// Shared by all five InsertLog overloads. Column names are bracket-quoted, which SQLite
        /// accepts. The values use unnamed ? placeholders filled by position from the parameter
        /// arrays, so the column list and every array must change together.
        /// </summary>
        private const string Connection_Log_Insert = "INSERT INTO ConnectionLog (\r\n" +
            "            [ID]\r\n" +
            "           ,[Username]\r\n" +
            "           ,[MachineName]\r\n" +
            "           ,[Message]\r\n" +
            "           ,[MessageType]\r\n" +
            "           ,[ConnectionName]\r\n" +
            "           ,[ConnectionTypeName]\r\n" +
            "           ,[ConnectionID]\r\n" +
            "           ,[ConnectionUserName]\r\n" +
            "           ,[StartDateTime]\r\n" +
            "           ,[EndDateTime]\r\n" +
            "           ,[StartDateTimeUTC]\r\n" +
            "           ,[EndDateTimeUTC]\r\n" +
            "           ,[GroupName]\r\n" +
            "           ,[CustomerID]\r\n" +
            "           ,[Comment]\r\n" +
            "           ,[LoggedUserName]\r\n" +
            "           ,[Prompt]\r\n" +
            "           ,[SecurityGroup]\r\n" +
            "           ,[Cost]\r\n" +
            "           ,[Data]\r\n" +
            "           ,[UserInfoID]\r\n" +
            "           ,[SupportClose]\r\n" +
            "           ,[CloseMode]\r\n" +
            "           ,[OpenMode]\r\n" +
            "           ,[HostName]\r\n" +
            "           ,[Application]\r\n" +
            "           ,[Version]\r\n" +
            "           ,[IsEmbedded]\r\n" +
            ")\r\n" +
            " VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";

    }
}
