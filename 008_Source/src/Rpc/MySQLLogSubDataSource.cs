/*
 * Writes connection audit rows to the ConnectionLog table and reads log, history and server-log
 * data back, for a MySQL-backed data source. All database work goes through the parent
 * MySQLConnectionDataSource, which the DataSource property exposes. Each InsertLog overload turns
 * one kind of log info into a new row with the shared positional INSERT and fills the columns that
 * info lacks with DBNull. LogConnectionClosed and UpdateLog later change an existing row by its
 * ID. The read methods build predicate and parameter lists from their filters, pass them to the
 * parent's GetData, and convert the result through LogConverterHelper. History deletion goes
 * through two private DeleteHistoryInternal overloads, which run their statements in a transaction
 * on a dedicated connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Daldevel.Utils.Android;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Keeps no state of its own: each call reads the parent source, the offline flag and the
    /// current security context again. A method that checks OfflineManager.IsOffline either does
    /// nothing or returns an empty or null result while offline.
    /// </summary>
    public class MySQLLogSubDataSource : DatabaseLogSubDataSource
    {
        #region Fields

        #endregion

        #region Constructors

        public MySQLLogSubDataSource()
        {
        }

        #endregion

        /// <summary>
        /// Shared by every InsertLog overload. Each overload builds its parameter array in exactly
        /// this column order, so adding or moving a column means changing all six arrays the same
        /// way.
        /// </summary>
        const string QueryInsertLog = @"INSERT INTO ConnectionLog (
            `ID`
           ,`Username`
           ,`MachineName`
           ,`Message`
           ,`MessageType`
           ,`ConnectionName`
           ,`ConnectionTypeName`
           ,`ConnectionID`
           ,`StartDateTime`
           ,`EndDateTime`
           ,`StartDateTimeUTC`
           ,`EndDateTimeUTC`
           ,`GroupName`
           ,`CustomerID`
           ,`Comment`
           ,`LoggedUserName`
           ,`ConnectionUserName`
           ,`Prompt`
           ,`SecurityGroup`
           ,`Cost`
           ,`Data`
           ,`UserInfoID`
           ,`SupportClose`
           ,`CloseMode`
           ,`OpenMode`
           ,`HostName`
           ,`Application`
           ,`Version`
           ,`IsEmbedded`
)
 VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";

        #region Override Methods

        /// <summary>
        /// Records an administration audit entry that has no connection behind it. The connection,
        /// group, end-time, prompt, mode and host columns are all DBNull, and SupportClose is
        /// false.
        /// </summary>
        protected override void InsertLog(LogAdministrationAuditInfo info)
        {
            // Offline or null info is a silent no-op, and the entry is dropped rather than stored
            // anywhere else by this method.
            if (OfflineManager.IsOffline || info == null)
                return;

            // When info.Name is set it is appended to the message unquoted inside asterisks. With
            // Name "5" and Message "Edited", the stored message becomes Edited*{"GroupID":5}*.
            // Braces are doubled in the format string so they reach the output literally.
            string extraInfo = !string.IsNullOrEmpty(info.Name) ? string.Format("*{{\"GroupID\":{0}}}*", info.Name) : string.Empty;

            // Several text values go through ToDBString with a length argument: 256 for the
            // Windows and logged user names and the machine name, 100 for application and version.
            // Message and Comment are passed without one.
            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("ID", Guid.NewGuid()),
                DataSource.CreateParameter("Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                DataSource.CreateParameter("MachineName", ToDBString(EnvironmentUtils.MachineName, 256)),
                DataSource.CreateParameter("Message", ToDBString(info.Message + extraInfo)),
                DataSource.CreateParameter("MessageType", info.LogMessage),
                DataSource.CreateParameter("ConnectionName", DBNull.Value),
                DataSource.CreateParameter("ConnectionTypeName", DBNull.Value),
                DataSource.CreateParameter("ConnectionID", DBNull.Value),
                DataSource.CreateParameter("StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("EndDateTime", DBNull.Value),
                DataSource.CreateParameter("StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("EndDateTimeUTC", DBNull.Value),
                DataSource.CreateParameter("GroupName", DBNull.Value),
                DataSource.CreateParameter("CustomerID", DBNull.Value),
                DataSource.CreateParameter("Comment", ToDBString(info.Comment)),
                DataSource.CreateParameter("LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName, 256)),
                DataSource.CreateParameter("ConnectionUserName", DBNull.Value),
                DataSource.CreateParameter("Prompt", DBNull.Value),
                DataSource.CreateParameter("SecurityGroup", DBNull.Value),
                DataSource.CreateParameter("Cost", DBNull.Value),
                DataSource.CreateParameter("Data", DBNull.Value),
                DataSource.CreateParameter("UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("SupportClose", false),
                DataSource.CreateParameter("CloseMode", DBNull.Value),
                DataSource.CreateParameter("OpenMode", DBNull.Value),
                DataSource.CreateParameter("HostName", DBNull.Value),
                DataSource.CreateParameter("Application", ToDBString(ApplicationService.ApplicationName, 100)),
                DataSource.CreateParameter("Version", ToDBString(ApplicationService.Version, 100)),
                DataSource.CreateParameter("IsEmbedded", DBNull.Value)
            };

            try
            {
                DataSource.ExecuteNonQuery(QueryInsertLog, parameters);
            }
            catch (Exception ex)
            {
                // HandleException only decides whether the error is also written to the silent
                // log. The exception is rethrown in both cases, so callers always see the database
                // failure.
                if (info.HandleException)
                    LogManager.LogSilentError(ex);
                throw;
            }
        }

        /// <summary>
        /// Records a connection event whose message type comes from the connectionLogMessage
        /// argument, not from info. Start and end times, in both local time and UTC, are taken from
        /// info.
        /// </summary>
        protected override void InsertLog(LogConnectionInfo info, ConnectionLogMessage connectionLogMessage)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            // info.Connection must not be null. Its ConnectionTypeName, ID and HostExpanded are
            // read directly while the parameters are built, so a null connection throws before the
            // try block and skips the error logging.
            Connection connection = info.Connection;

            // The value from GetSecurityGoup is bound as an object, unchanged, without going
            // through ToDBString, unlike the other text columns.
            object isSecurityGroupVisible = LogSubDataSource.GetSecurityGoup(connection);

            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("ID", Guid.NewGuid()),
                DataSource.CreateParameter("Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                DataSource.CreateParameter("MachineName", ToDBString(EnvironmentUtils.MachineName, 256)),
                DataSource.CreateParameter("Message", ToDBString(info.Message)),
                DataSource.CreateParameter("MessageType", connectionLogMessage),
                DataSource.CreateParameter("ConnectionName", ToDBString(LogSubDataSource.GetConnectionName(connection), 512)),
                DataSource.CreateParameter("ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("ConnectionID", connection.ID),
                DataSource.CreateParameter("StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("EndDateTime", info.EndDateTime),
                DataSource.CreateParameter("StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("EndDateTimeUTC", info.EndDateTimeUtc),
                DataSource.CreateParameter("GroupName", ToDBString(LogSubDataSource.GetConnectionGroup(connection))),
                DataSource.CreateParameter("CustomerID", DBNull.Value),
                DataSource.CreateParameter("Comment", ToDBString(info.Comment)),
                DataSource.CreateParameter("LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName, 256)),
                DataSource.CreateParameter("ConnectionUserName", ToDBString(LogSubDataSource.GetConnectionUserName(info.Connection))),
                DataSource.CreateParameter("Prompt", DBNull.Value),
                DataSource.CreateParameter("SecurityGroup", isSecurityGroupVisible),
                DataSource.CreateParameter("Cost", DBNull.Value),
                DataSource.CreateParameter("Data", DBNull.Value),
                DataSource.CreateParameter("UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("SupportClose", false),
                DataSource.CreateParameter("CloseMode", DBNull.Value),
                DataSource.CreateParameter("OpenMode", DBNull.Value),
                DataSource.CreateParameter("HostName", ToDBString(connection.HostExpanded, 256)),
                DataSource.CreateParameter("Application", ToDBString(ApplicationService.ApplicationName, 100)),
                DataSource.CreateParameter("Version", ToDBString(ApplicationService.Version, 100)),
                DataSource.CreateParameter("IsEmbedded", DBNull.Value)
            };

            try
            {
                // nbRecord is never inspected, so an insert that affects zero rows is not treated
                // as an error.
                int nbRecord = DataSource.ExecuteNonQuery(QueryInsertLog, parameters);
            }
            catch (Exception ex)
            {
                // Same policy as the other inserts: the error is logged silently only when asked,
                // then always rethrown.
                if (info.HandleException)
                    LogManager.LogSilentError(ex);
                throw;
            }
        }

        /// <summary>
        /// Stores a closed VPN as a Disconnection row, with start and end times taken from info.
        /// Apart from the fixed message type, the row is built the same way as in the
        /// LogConnectionInfo overload.
        /// </summary>
        protected override void InsertLog(LogVPNClosedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            // As in the other connection-based inserts, a null Connection throws while the
            // parameter array is being built.
            Connection connection = info.Connection;

            object isSecurityGroupVisible = LogSubDataSource.GetSecurityGoup(connection);

            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("ID", Guid.NewGuid()),
                DataSource.CreateParameter("Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                DataSource.CreateParameter("MachineName", ToDBString(EnvironmentUtils.MachineName, 256)),
                DataSource.CreateParameter("Message", ToDBString(info.Message)),
                DataSource.CreateParameter("MessageType", ConnectionLogMessage.Disconnection),
                DataSource.CreateParameter("ConnectionName", ToDBString(LogSubDataSource.GetConnectionName(connection), 512)),
                DataSource.CreateParameter("ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("ConnectionID", connection.ID),
                DataSource.CreateParameter("StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("EndDateTime", info.EndDateTime),
                DataSource.CreateParameter("StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("EndDateTimeUTC", info.EndDateTimeUtc),
                DataSource.CreateParameter("GroupName", ToDBString(LogSubDataSource.GetConnectionGroup(connection))),
                DataSource.CreateParameter("CustomerID", DBNull.Value),
                DataSource.CreateParameter("Comment", ToDBString(info.Comment)),
                DataSource.CreateParameter("LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName, 256)),
                DataSource.CreateParameter("ConnectionUserName", ToDBString(LogSubDataSource.GetConnectionUserName(info.Connection))),
                DataSource.CreateParameter("Prompt", DBNull.Value),
                DataSource.CreateParameter("SecurityGroup", isSecurityGroupVisible),
                DataSource.CreateParameter("Cost", DBNull.Value),
                DataSource.CreateParameter("Data", DBNull.Value),
                DataSource.CreateParameter("UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("SupportClose", false),
                DataSource.CreateParameter("CloseMode", DBNull.Value),
                DataSource.CreateParameter("OpenMode", DBNull.Value),
                DataSource.CreateParameter("HostName", ToDBString(connection.HostExpanded, 256)),
                DataSource.CreateParameter("Application", ToDBString(ApplicationService.ApplicationName, 100)),
                DataSource.CreateParameter("Version", ToDBString(ApplicationService.Version, 100)),
                DataSource.CreateParameter("IsEmbedded", DBNull.Value)
            };

            try
            {
                int nbRecord = DataSource.ExecuteNonQuery(QueryInsertLog, parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                    LogManager.LogSilentError(ex);
                throw;
            }

        }

        /// <summary>
        /// Stores an opened VPN as a Connection row. The end-time columns stay DBNull because the
        /// VPN is still open when this is written.
        /// </summary>
        protected override void InsertLog(LogVPNOpenedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            Connection connection = info.Connection;

            object isSecurityGroupVisible = LogSubDataSource.GetSecurityGoup(connection);

            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("ID", Guid.NewGuid()),
                DataSource.CreateParameter("Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                DataSource.CreateParameter("MachineName", ToDBString(EnvironmentUtils.MachineName, 256)),
                DataSource.CreateParameter("Message", ToDBString(info.Message)),
                DataSource.CreateParameter("MessageType", ConnectionLogMessage.Connection),
                DataSource.CreateParameter("ConnectionName", ToDBString(LogSubDataSource.GetConnectionName(connection), 512)),
                DataSource.CreateParameter("ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("ConnectionID", connection.ID),
                DataSource.CreateParameter("StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("EndDateTime", DBNull.Value),
                DataSource.CreateParameter("StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("EndDateTimeUTC", DBNull.Value),
                DataSource.CreateParameter("GroupName", ToDBString(LogSubDataSource.GetConnectionGroup(connection))),
                DataSource.CreateParameter("CustomerID", DBNull.Value),
                DataSource.CreateParameter("Comment", ToDBString(info.Comment)),
                DataSource.CreateParameter("LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName, 256)),
                DataSource.CreateParameter("ConnectionUserName", ToDBString(LogSubDataSource.GetConnectionUserName(info.Connection))),
                DataSource.CreateParameter("Prompt", DBNull.Value),
                DataSource.CreateParameter("SecurityGroup", isSecurityGroupVisible),
                DataSource.CreateParameter("Cost", DBNull.Value),
                DataSource.CreateParameter("Data", DBNull.Value),
                DataSource.CreateParameter("UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("SupportClose", false),
                DataSource.CreateParameter("CloseMode", DBNull.Value),
                DataSource.CreateParameter("OpenMode", DBNull.Value),
                DataSource.CreateParameter("HostName", ToDBString(connection.HostExpanded, 256)),
                DataSource.CreateParameter("Application", ToDBString(ApplicationService.ApplicationName, 100)),
                DataSource.CreateParameter("Version", ToDBString(ApplicationService.Version, 100)),
                DataSource.CreateParameter("IsEmbedded", DBNull.Value)
            };

            try
            {
                DataSource.ExecuteNonQuery(QueryInsertLog, parameters);
            }
            catch (Exception ex)
            {
                // This is the only insert whose failure is always logged silently and then
                // swallowed, whatever HandleException says, so logging a VPN open never throws a
                // database error to the caller.
                LogManager.LogSilentError(ex);
            }
        }

        /// <summary>
        /// Records a macro, script or tool execution against a connection as an ExecuteMacroOrTool
        /// row, with no end time.
        /// </summary>
        protected override void InsertLog(LogMacroScriptToolExecutionInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            Connection connection = info.Connection;

            object isSecurityGroupVisible = LogSubDataSource.GetSecurityGoup(connection);

            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("ID", Guid.NewGuid()),
                DataSource.CreateParameter("Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                DataSource.CreateParameter("MachineName", ToDBString(EnvironmentUtils.MachineName, 256)),
                DataSource.CreateParameter("Message", ToDBString(info.Message)),
                DataSource.CreateParameter("MessageType", ConnectionLogMessage.ExecuteMacroOrTool),
                DataSource.CreateParameter("ConnectionName", ToDBString(LogSubDataSource.GetConnectionName(connection), 512)),
                DataSource.CreateParameter("ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("ConnectionID", connection.ID),
                DataSource.CreateParameter("StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("EndDateTime", DBNull.Value),
                DataSource.CreateParameter("StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("EndDateTimeUTC", DBNull.Value),
                DataSource.CreateParameter("GroupName", ToDBString(LogSubDataSource.GetConnectionGroup(connection))),
                DataSource.CreateParameter("CustomerID", DBNull.Value),
                DataSource.CreateParameter("Comment", ToDBString(info.Comment)),
                DataSource.CreateParameter("LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName, 256)),
                DataSource.CreateParameter("ConnectionUserName", ToDBString(LogSubDataSource.GetConnectionUserName(info.Connection))),
                DataSource.CreateParameter("Prompt", DBNull.Value),
                DataSource.CreateParameter("SecurityGroup", isSecurityGroupVisible),
                DataSource.CreateParameter("Cost", DBNull.Value),
                DataSource.CreateParameter("Data", DBNull.Value),
                DataSource.CreateParameter("UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("SupportClose", false),
                DataSource.CreateParameter("CloseMode", DBNull.Value),
                DataSource.CreateParameter("OpenMode", DBNull.Value),
                DataSource.CreateParameter("HostName", ToDBString(connection.HostExpanded, 256)),
                DataSource.CreateParameter("Application", ToDBString(ApplicationService.ApplicationName, 100)),
                DataSource.CreateParameter("Version", ToDBString(ApplicationService.Version, 100)),
                DataSource.CreateParameter("IsEmbedded", DBNull.Value)
            };

            try
            {
                int nbRecord = DataSource.ExecuteNonQuery(QueryInsertLog, parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                    LogManager.LogSilentError(ex);
                throw;
            }
        }

        /// <summary>
        /// Unlike the other inserts, an opened connection takes its row ID from info.ResultID
        /// instead of a new Guid. It also stores Prompt, SupportClose, IsEmbedded, and OpenMode as
        /// the enum's integer value. LogConnectionClosed and UpdateLog later find the row by that
        /// ID, so the close and later edits reach this row only if they carry the same identifier.
        /// </summary>
        protected override void InsertLog(LogConnectionOpenedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            Connection connection = info.Connection;

            object isSecurityGroupVisible = LogSubDataSource.GetSecurityGoup(connection);

            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("ID", info.ResultID),
                DataSource.CreateParameter("Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                DataSource.CreateParameter("MachineName", ToDBString(EnvironmentUtils.MachineName, 256)),
                DataSource.CreateParameter("Message", ToDBString(info.Message)),
                DataSource.CreateParameter("MessageType", ConnectionLogMessage.OpenConnection),
                DataSource.CreateParameter("ConnectionName", ToDBString(LogSubDataSource.GetConnectionName(connection), 512)),
                DataSource.CreateParameter("ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("ConnectionID", connection.ID),
                DataSource.CreateParameter("StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("EndDateTime", DBNull.Value),
                DataSource.CreateParameter("StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("EndDateTimeUTC", DBNull.Value),
                DataSource.CreateParameter("GroupName", ToDBString(LogSubDataSource.GetConnectionGroup(connection))),
                DataSource.CreateParameter("CustomerID", DBNull.Value),
                DataSource.CreateParameter("Comment", ToDBString(info.Comment)),
                DataSource.CreateParameter("LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName, 256)),
                DataSource.CreateParameter("ConnectionUserName", ToDBString(LogSubDataSource.GetConnectionUserName(info.Connection))),
                DataSource.CreateParameter("Prompt", ToDBString(info.Prompt)),
                DataSource.CreateParameter("SecurityGroup", isSecurityGroupVisible),
                DataSource.CreateParameter("Cost", DBNull.Value),
                DataSource.CreateParameter("Data", DBNull.Value),
                DataSource.CreateParameter("UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("SupportClose", info.SupportClose),
                DataSource.CreateParameter("CloseMode", DBNull.Value),
                DataSource.CreateParameter("OpenMode", (int)info.OpenConnectionMode),
                DataSource.CreateParameter("HostName", ToDBString(connection.HostExpanded, 256)),
                DataSource.CreateParameter("Application", ToDBString(ApplicationService.ApplicationName, 100)),
                DataSource.CreateParameter("Version", ToDBString(ApplicationService.Version, 100)),
                DataSource.CreateParameter("IsEmbedded", info.IsEmbedded)
            };

            try
            {
                int nbRecord = DataSource.ExecuteNonQuery(QueryInsertLog, parameters);
            }
            catch (Exception ex)
            {
                if (info.HandleException)
                    LogManager.LogSilentError(ex);
                throw;
            }
        }

        /// <summary>
        /// This source reports all three capabilities as always available; none of the three
        /// getters depends on configuration or connection state.
        /// </summary>
        public override bool IsSupported
        {
            get { return true; }
        }

        public override bool IsVersionHistoryDeleteSupported
        {
            get { return true; }
        }

        public override bool IsVersionHistorySupported
        {
            get { return true; }
        }

        /// <summary>
        /// Parent cast to the MySQL source. The cast yields null when Parent is any other type, and
        /// every database call in this class would then throw NullReferenceException.
        /// </summary>
        protected MySQLConnectionDataSource DataSource
        {
            get { return Parent as MySQLConnectionDataSource; }
        }

        /// <summary>
        /// Binds to the one-argument DeleteHistoryInternal, which hard-deletes entries older than
        /// date and then optimizes. It does not use the DeleteHistory query built by
        /// DeleteHistory(DateTime).
        /// </summary>
        public override void DeleteEntryHistory(DateTime date)
        {
            DeleteHistoryInternal(date);
        }

        /// <summary>
        /// Passing two nulls selects the branch that first clears connection data and then deletes
        /// every history row through WHERE 1 = 1.
        /// </summary>
        public override void DeleteHistory()
        {
            DeleteHistoryInternal(null, null);
        }

        /// <summary>
        /// The connection-only path appends just the ConnectionID condition and clears no
        /// connection data first.
        /// </summary>
        public override void DeleteHistory(Guid connectionID)
        {
            DeleteHistoryInternal(connectionID, null);
        }

        public override void DeleteHistory(DateTime date)
        {
            DeleteHistoryInternal(null, null, date);
        }

        /// <summary>
        /// Deletes one history entry of one connection.
        /// </summary>
        public override void DeleteHistory(Guid connectionID, int historyID)
        {
            DeleteHistoryInternal(connectionID, historyID);
        }

        /// <summary>
        /// Adds no offline check and no exception handling of its own. Whatever the parent's
        /// GetDataStrings does on failure is what the caller gets.
        /// </summary>
        public override string[] GetGroupNames()
        {
            return DataSource.GetDataStrings(Queries.Logging_GetVPN_GroupNames.Value);
        }

        /// <summary>
        /// Returns an empty array both when offline and when the query fails. A failure is logged
        /// with LogError rather than silently.
        /// </summary>
        public override ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            if (OfflineManager.IsOffline)
                return new ConnectionHistoryEntity[] { };

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(DataSource.CreateParameter("ConnectionID", connectionID));

            try
            {
                // The rows returned by SelectHistoryWithDate are mapped to entities by
                // LogConverterHelper. ConnectionID is the only bound parameter.
                return LogConverterHelper.ToConnectionHistoryEntities(DataSource.GetData(Queries.SelectHistoryWithDate.Value, parameters.ToArray()));
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return new ConnectionHistoryEntity[] { };
            }
        }

        /// <summary>
        /// Fetches the stored data of one history entry and decrypts it with the current security
        /// provider, keyed by the parent source and connectionID. Offline, empty data and any
        /// failure, including a decryption failure, all return null.
        /// </summary>
        public override string GetHistoryData(Guid connectionID, int historyID)
        {
            if (OfflineManager.IsOffline)
                return null;

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(DataSource.CreateParameter("ID", historyID));
            parameters.Add(DataSource.CreateParameter("ConnectionID", connectionID));

            try
            {
                string data = DataSource.ExecuteScalar<string>(Queries.SelectHistoryData.Value, parameters.ToArray());
                // Null or empty stored data returns null, so the provider is never asked to
                // decrypt an empty value.
                if (string.IsNullOrEmpty(data))
                    return null;

                return SecurityProviderManager.Provider.Decrypt(Parent, connectionID, data);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                return null;
            }
        }

        /// <summary>
        /// While offline this returns null, not the empty array that the failure path below
        /// returns, so callers must handle both.
        /// </summary>
        public override ConnectionHistoryEntity[] GetHistoryDeleted()
        {
            if (OfflineManager.IsOffline)
                return null;

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            // The filter is the value of the parameter named by
            // DatabaseConnectionDataSource.PredicatePlaceholder, not a bound comparison. Its text
            // selects rows whose field named by ConnectionHistoryEntity.DELETEDDATE_FIELD is not
            // null.
            parameters.Add(DataSource.CreateParameter(
                    DatabaseConnectionDataSource.PredicatePlaceholder,
                    string.Format("[{0}] IS NOT NULL", ConnectionHistoryEntity.DELETEDDATE_FIELD)));

            try
            {
                return LogConverterHelper.ToConnectionHistoryEntities(DataSource.GetData(Queries.SelectHistoryDeleted.Value, parameters.ToArray()));
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return new ConnectionHistoryEntity[] { };
            }
        }

        /// <summary>
        /// Builds one predicate for each filter field that is set and joins them with the parent's
        /// BuildPredicates into SelectLogWithDate. filter must not be null, because its properties
        /// are read with no null check.
        /// </summary>
        public override ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            if (OfflineManager.IsOffline)
                return new ConnectionLogEntity[] { };

            List<string> predicates = new List<string>();
            List<IDbDataParameter> data = new List<IDbDataParameter>();

            // ConnectionID is an exact match. Both date bounds below compare the row's
            // StartDateTime (or StartDateTimeUTC), so EndDate limits when a session started, not
            // when it ended.
            if (filter.ConnectionID != null)
            {
                predicates.Add(@"[ConnectionLog].[ConnectionID] = @ConnectionID");
                data.Add(DataSource.CreateParameter(@"ConnectionID", filter.ConnectionID.Value));
            }

            if (filter.StartDate != null)
            {
                predicates.Add(@"[LogMain].[StartDateTime] >= @StartDateTime");
                data.Add(DataSource.CreateParameter(@"StartDateTime", filter.StartDate.Value));
            }

            if (filter.EndDate != null)
            {
                predicates.Add(@"[LogMain].[StartDateTime] <= @EndDateTime");
                data.Add(DataSource.CreateParameter(@"EndDateTime", filter.EndDate.Value));
            }

            if (filter.StartDateUTC != null)
            {
                predicates.Add(@"[LogMain].[StartDateTimeUTC] >= @StartDateTimeUTC");
                data.Add(DataSource.CreateParameter(@"StartDateTimeUTC", filter.StartDateUTC.Value));
            }

            if (filter.EndDateUTC != null)
            {
                predicates.Add(@"[LogMain].[StartDateTimeUTC] <= @EndDateTimeUTC");
                data.Add(DataSource.CreateParameter(@"EndDateTimeUTC", filter.EndDateUTC.Value));
            }

            // UserName, MachineName, ConnectionName and LoggedUserName go to LIKE exactly as
            // given, so any wildcards the caller includes take effect. GroupName, Message,
            // Comment, Prompt and ClosePrompt go through LikeEscapeString first.
            if (!string.IsNullOrEmpty(filter.UserName))
            {
                predicates.Add(@"[LogMain].[Username] LIKE @UserName");
                data.Add(DataSource.CreateParameter(@"UserName", filter.UserName));
            }

            if (!string.IsNullOrEmpty(filter.MachineName))
            {
                predicates.Add(@"[LogMain].[MachineName] LIKE @MachineName");
                data.Add(DataSource.CreateParameter(@"MachineName", filter.MachineName));
            }

            if (!string.IsNullOrEmpty(filter.ConnectionName))
            {
                predicates.Add(@"[LogMain].[ConnectionName] LIKE @ConnectionName");
                data.Add(DataSource.CreateParameter(@"ConnectionName", filter.ConnectionName));
            }

            if (!string.IsNullOrEmpty(filter.LoggedUserName))
            {
                predicates.Add(@"[LogMain].[LoggedUserName] LIKE @LoggedUserName");
                data.Add(DataSource.CreateParameter(@"LoggedUserName", filter.LoggedUserName));
            }

            if (!string.IsNullOrEmpty(filter.GroupName))
            {
                predicates.Add(@"[LogMain].[GroupName] LIKE @GroupName");
                data.Add(DataSource.CreateParameter(@"GroupName", LikeEscapeString(filter.GroupName)));
            }

            if (!string.IsNullOrEmpty(filter.Message))
            {
                predicates.Add(@"[LogMain].[Message] LIKE @Message");
                data.Add(DataSource.CreateParameter(@"Message", LikeEscapeString(filter.Message)));
            }

            if (!string.IsNullOrEmpty(filter.Comment))
            {
                predicates.Add(@"[LogMain].[Comment] LIKE @Comment");
                data.Add(DataSource.CreateParameter(@"Comment", LikeEscapeString(filter.Comment)));
            }

            if (!string.IsNullOrEmpty(filter.Prompt))
            {
                predicates.Add(@"[LogMain].[Prompt] LIKE @Prompt");
                data.Add(DataSource.CreateParameter(@"Prompt", LikeEscapeString(filter.Prompt)));
            }


            // Like the ConnectionID test, this predicate names the ConnectionLog table rather than
            // LogMain.
            if (!string.IsNullOrEmpty(filter.ClosePrompt))
            {
                predicates.Add(@"[ConnectionLog].[ClosePrompt] LIKE @ClosePrompt");
                data.Add(DataSource.CreateParameter(@"ClosePrompt", LikeEscapeString(filter.ClosePrompt)));
            }

            try
            {
                // A filter with no fields set returns no rows instead of running an unfiltered
                // query over the whole log.
                if (predicates.Count == 0)
                    return new ConnectionLogEntity[] { };
                // The joined predicates are substituted into SelectLogWithDate by string.Format.
                // The parameter list stays aligned with them because each branch above adds one
                // predicate and one parameter together.
                return LogConverterHelper.ToConnectionLogEntities(DataSource.GetData(string.Format(Queries.SelectLogWithDate.Value, DatabaseConnectionDataSource.BuildPredicates(predicates)), data.ToArray()));
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return new ConnectionLogEntity[] { };
            }
        }

        /// <summary>
        /// Like GetGroupNames, this adds no offline check or exception handling.
        /// </summary>
        public override string[] GetMachineNames()
        {
            return DataSource.GetDataStrings(Queries.Logging_GetVPN_MachineName.Value);
        }

        /// <summary>
        /// Looks up OpenConnection rows for one connection. The lower bound is midnight seven days
        /// ago, so a call made on a Thursday afternoon scans from the start of the previous
        /// Thursday.
        /// </summary>
        public override ConnectionLogEntity[] GetOpenedConnectionInfo(Guid connectionID)
        {
            if (OfflineManager.IsOffline)
                return new ConnectionLogEntity[] { };

            // MessageType is bound as the integer value of the enum. The date bound is recomputed
            // from DateTime.Now on every call.
            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("MessageType", (int)ConnectionLogMessage.OpenConnection),
                DataSource.CreateParameter("ConnectionID", connectionID),
                DataSource.CreateParameter("StartDateTime", DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7)))// this request is to caucgh disonnected case, so limit the query to 7 last days
            };

            try
            {
                return LogConverterHelper.ToConnectionLogEntities(
                        DataSource.GetData(Queries.SelectOpenedConnectionInfo.Value, parameters));
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return new ConnectionLogEntity[] { };
            }
        }

        /// <summary>
        /// Same seven-day OpenConnection lookup as GetOpenedConnectionInfo, across all connections.
        /// Failures are logged and give an empty array.
        /// </summary>
        public override ConnectionLogEntity[] GetOpenedConnections()
        {
            if (OfflineManager.IsOffline)
                return new ConnectionLogEntity[] { };

            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("MessageType", (int)ConnectionLogMessage.OpenConnection),
                DataSource.CreateParameter("StartDateTime", DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7)))// this request is to caucgh disonnected case, so limit the query to 7 last days
            };

            try
            {
                return LogConverterHelper.ToConnectionLogEntities(
                        DataSource.GetData(Queries.SelectOpenedConnections.Value, parameters));
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return new ConnectionLogEntity[] { };
            }
        }

        /// <summary>
        /// Builds server-log filters with explicitly typed MySQL parameters. A null filter returns
        /// null. There is no offline check and no try/catch here, so database errors reach the
        /// caller.
        /// </summary>
        public override LogMessageEntity[] GetServerLogs(LogServerFilter filter)
        {
            if (filter == null)
                return null;

            List<string> predicates = new List<string>();
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            // Category and MessageType are exact Int32 matches, and each is added only when it has
            // a value.
            if (filter.Category != null)
            {
                predicates.Add(@"[Category] = @Category");

                IDbDataParameter parameter = DataSource.CreateParameter("Category", MySql.Data.MySqlClient.MySqlDbType.Int32);
                parameter.Value = filter.Category.Value;
                parameters.Add(parameter);
            }

            if (filter.MessageType != null)
            {
                predicates.Add(@"[MessageType] = @MessageType");

                IDbDataParameter parameter = DataSource.CreateParameter("MessageType", MySql.Data.MySqlClient.MySqlDbType.Int32);
                parameter.Value = filter.MessageType.Value;
                parameters.Add(parameter);
            }

            // UserName (VarChar of size 256) and Text (VarChar of size 1000) are escaped through
            // LikeEscapeString before the LIKE comparison.
            if (!string.IsNullOrEmpty(filter.UserName))
            {
                predicates.Add(@"[UserName] LIKE @UserName");

                IDbDataParameter parameter = DataSource.CreateParameter("UserName", MySql.Data.MySqlClient.MySqlDbType.VarChar, 256);
                parameter.Value = LikeEscapeString(filter.UserName);
                parameters.Add(parameter);
            }

            if (!string.IsNullOrEmpty(filter.Text))
            {
                predicates.Add(@"[Text] LIKE @Text");

                IDbDataParameter parameter = DataSource.CreateParameter("Text", MySql.Data.MySqlClient.MySqlDbType.VarChar, 1000);
                parameter.Value = LikeEscapeString(filter.Text);
                parameters.Add(parameter);
            }

            //Select only the date on the filter
            if (filter.FromDate != null)
            {
                // With both dates, the range runs from FromDate to the last millisecond of
                // ToDate's day. A ToDate at midnight, plus one day minus one millisecond, gives
                // 23:59:59.999 of that same day. This holds only when ToDate carries no time part.
                if (filter.ToDate != null)
                {
                    predicates.Add(@" [Date] >= @FromDate ");

                    IDbDataParameter fromDateparameter = DataSource.CreateParameter("FromDate", MySql.Data.MySqlClient.MySqlDbType.DateTime);
                    fromDateparameter.Value = filter.FromDate.Value;
                    parameters.Add(fromDateparameter);

                    predicates.Add(@"  [Date] <= @ToDate ");

                    IDbDataParameter toDateparameter = DataSource.CreateParameter("ToDate", MySql.Data.MySqlClient.MySqlDbType.DateTime);
                    toDateparameter.Value = filter.ToDate.Value.AddDays(1).AddMilliseconds(-1);
                    parameters.Add(toDateparameter);
                }
                else
                {
                    // With only FromDate, the range is that single day: FromDate up to FromDate
                    // plus one day minus one millisecond. Both conditions go into one predicate
                    // string.
                    predicates.Add(@"[Date] >= @FromDate and [Date] <= @ToDate ");

                    IDbDataParameter dateparameter = DataSource.CreateParameter("FromDate", MySql.Data.MySqlClient.MySqlDbType.DateTime);
                    dateparameter.Value = filter.FromDate.Value;
                    parameters.Add(dateparameter);

                    IDbDataParameter toDateparameter = DataSource.CreateParameter("ToDate", MySql.Data.MySqlClient.MySqlDbType.DateTime);
                    toDateparameter.Value = filter.FromDate.Value.AddDays(1).AddMilliseconds(-1);
                    parameters.Add(toDateparameter);
                }
            }
            else if (filter.ToDate != null)
            {
                // With only ToDate there is no lower bound. This is the only date parameter
                // created with the extra -1 size argument.
                predicates.Add(@"[Date] <= @ToDate ");

                IDbDataParameter toDateparameter = DataSource.CreateParameter("ToDate", MySql.Data.MySqlClient.MySqlDbType.DateTime, -1);
                toDateparameter.Value = filter.ToDate.Value.AddDays(1).AddMilliseconds(-1);
                parameters.Add(toDateparameter);
            }

            // Without predicates the base query runs as is. Otherwise WHERE and the predicates
            // joined with " and " are appended. The combined text is used as a format string, so
            // the base query must not contain unescaped braces.
            string where = Queries.Logging_GetLogs_Where.Value;

            if (predicates.Count > 0)
            {
                where = string.Format(Queries.Logging_GetLogs_Where.Value + @" WHERE {0}", predicates.Aggregate((c, n) => c + " and " + n));
            }

            // The rows are converted with ToLogMessageEntities, which differs from the
            // connection-log converters used by the other readers.
            return LogConverterHelper.ToLogMessageEntities(
                    DataSource.GetData(where, parameters.ToArray()));
        }

        /// <summary>
        /// Like the other name lists, this adds no offline check or exception handling.
        /// </summary>
        public override string[] GetUserNames()
        {
            return DataSource.GetDataStrings(Queries.Logging_GetVPN_UserNames.Value);
        }

        /// <summary>
        /// Runs the base escaping with the same start and end flags, then replaces each backslash
        /// with four. A base result of a\b comes back as a\\\\b.
        /// </summary>
        public override string LikeEscapeString(string value, bool startTag = true, bool endTag = true)
        {
            value = base.LikeEscapeString(value, startTag, endTag);

            // A null or empty base result is returned unchanged, which also covers empty filter
            // text.
            if (string.IsNullOrEmpty(value))
                return value;

            return value.Replace("\\", @"\\\\");
        }

        /// <summary>
        /// Updates the row created when the connection was opened, matched on ID. The ID is
        /// info.ResultID turned into a Guid; that conversion happens before the try block, so a
        /// malformed or null ResultID throws without being logged.
        /// </summary>
        public override void LogConnectionClosed(LogConnectionClosedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            object endConnectionForUserName = DBNull.Value;
            string userName = null;

            // Only a known close mode records who ended the connection and when. With Unknown,
            // EndConnectionForUserName stays DBNull and EndConnectionForUser receives ToDBString
            // of null.
            if (info.CloseMode != LogConnectionClosedMode.Unknown)
            {
                endConnectionForUserName = info.EndDateTime;
                userName = SecurityManager.CurrentWindowsUserName;
            }

            // CloseMode, ClosePrompt and ActiveTime are bound as they are, without ToDBString. The
            // end times always come from info, whatever the close mode.
            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("EndDateTime", info.EndDateTime),
                DataSource.CreateParameter("EndDateTimeUTC", info.EndDateTimeUtc),
                DataSource.CreateParameter("EndConnectionForUserName", endConnectionForUserName),
                DataSource.CreateParameter("EndConnectionForUser", ToDBString(userName, 256)),
                DataSource.CreateParameter("CloseMode", info.CloseMode),
                DataSource.CreateParameter("ClosePrompt", info.ClosePrompt),
                DataSource.CreateParameter("ActiveTime", info.ActiveTime),
                DataSource.CreateParameter("ID", new Guid(info.ResultID))
            };

            try
            {
                DataSource.ExecuteNonQuery(Queries.UpdateLogClose.Value, parameters);
            }
            catch (Exception ex)
            {
                // As with the inserts, HandleException only controls the silent logging, and the
                // error is always rethrown.
                if (info.HandleException)
                    LogManager.LogSilentError(ex);
                throw;
            }
        }

        /// <summary>
        /// Changes the status, comment and close prompt of an existing row by ID. Status goes
        /// through ToDBString with length 50; Comment and ClosePrompt are bound as they are.
        /// </summary>
        public override void UpdateLog(ConnectionLogEntity connectionLog)
        {
            if (OfflineManager.IsOffline || connectionLog == null)
                return;

            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("Status", ToDBString(connectionLog.Status, 50)),
                DataSource.CreateParameter("Comment", connectionLog.Comment),
                DataSource.CreateParameter("ClosePrompt", connectionLog.ClosePrompt),
                DataSource.CreateParameter("ID", connectionLog.ID)
            };

            try
            {
                DataSource.ExecuteNonQuery(Queries.UpdateLog.Value, parameters);
            }
            catch (Exception ex)
            {
                // Failures are logged silently and swallowed, so a failed edit gives the caller no
                // signal.
                LogManager.LogSilentError(ex);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Hard-deletes history older than olderThan and then runs Optimize, both in one
        /// transaction on a dedicated connection. A null date does nothing. Any failure rolls back
        /// and is logged only at debug level.
        /// </summary>
        private void DeleteHistoryInternal(Nullable<DateTime> olderThan = null)
        {
            if (OfflineManager.IsOffline)
                return;

            if (!olderThan.HasValue)
                return;

            // The using block disposes the connection when it ends, whether or not the transaction
            // committed.
            using (IDbConnection connection = DataSource.CreateDbConnection(-1, false))
            {
                connection.Open();
                IDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    DataSource.ExecuteNonQuery(Queries.DeleteHistoryHard.Value, transaction,
                    new IDbDataParameter[] { DataSource.CreateParameter("DeletedDate", olderThan.Value) },
                    -1);
                    ((DatabaseConnectionDataSource)DataSource).ExecuteNonQuery(Queries.Optimize.Value, transaction, null, -1);
                    // Commit happens only after both the delete and the optimize succeed, so a
                    // failed optimize also undoes the delete.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    DatabaseConnectionDataSource.Rollback(transaction);
                    LogManager.LogDebug(ex);
                }
            }
        }

        /// <summary>
        /// Builds and runs the DeleteHistory query with optional connection, entry and date
        /// conditions. When neither a connection nor an entry is given, connection data is cleared
        /// first in the same transaction.
        /// </summary>
        private void DeleteHistoryInternal(Nullable<Guid> connectionID, Nullable<int> historyID, Nullable<DateTime> olderThan = null)
        {
            if (OfflineManager.IsOffline)
                return;

            using (IDbConnection connection = DataSource.CreateDbConnection(-1, false))
            {
                connection.Open();
                IDbTransaction transaction = connection.BeginTransaction();
                try
                {
                    List<IDbDataParameter> parameters = new List<IDbDataParameter>();

                    // where starts as " WHERE " and becomes " AND " after a condition is appended,
                    // so each later condition joins the clause correctly. The entry-ID branch is
                    // the only one that does not switch it.
                    string query = Queries.DeleteHistory.Value;
                    string where = " WHERE ";
                    if (!connectionID.HasValue)
                    {
                        // Called with no arguments, this deletes everything: " 1 = 1 " gives a
                        // WHERE clause that matches every row.
                        if (!historyID.HasValue && !olderThan.HasValue)
                        {
                            query += where;
                            query += " 1 = 1 ";
                            where = " AND ";

                            // Clear Connection Data
                            // this query is done first to avoid trigger mecanism to block this operation and fail silently.
                            try
                            {
                                DataSource.ExecuteNonQuery(Queries.ClearConnectionDataHard.Value, transaction);
                            }
                            catch (Exception ex)
                            {
                                // A failure to clear connection data is logged silently, and the
                                // history delete still goes ahead in the same transaction.
                                LogManager.LogSilentError(ex);
                            }
                        }
                    }

                    if (connectionID.HasValue)
                    {
                        // A connection filter is always the first condition when present. With
                        // historyID also set, the clause traces to WHERE [ConnectionID] =
                        // @ConnectionID AND [ID] = @ID.
                        query += where;
                        query += " [ConnectionID] = @ConnectionID ";
                        where = " AND ";

                        parameters.Add(DataSource.CreateParameter("ConnectionID", connectionID.Value));
                    }

                    // With a connection given, this restricts the delete to one entry of that
                    // connection. Without a connection it starts the WHERE clause itself.
                    if (historyID.HasValue)
                    {
                        query += where;
                        query += " [ID] = @ID ";
                        parameters.Add(DataSource.CreateParameter("ID", historyID.Value));
                    }

                    if (olderThan.HasValue)
                    {
                        // Without a connection filter, the date path first clears connection data
                        // older than the date, again going on if that fails. With a connection
                        // filter it only appends the date condition.
                        if (!connectionID.HasValue)
                        {
                            query += where;
                            query += " 1 = 1 ";
                            where = " AND ";

                            // Clear Connection Data
                            // this query is done first to avoid trigger mecanism to block this operation and fail silently.
                            try
                            {
                                DataSource.ExecuteNonQuery(Queries.ClearConnectionDataHardWithDate.Value, transaction,
                                new IDbDataParameter[] { DataSource.CreateParameter("DeletedDate", olderThan.Value) },
                                -1);
                            }
                            catch (Exception ex)
                            {
                                LogManager.LogSilentError(ex);
                            }
                        }

                        query += where;
                        // Only rows strictly older than olderThan are removed, so an entry dated
                        // exactly at olderThan is kept.
                        query += " [Date] < @DeletedDate ";

                        parameters.Add(DataSource.CreateParameter("DeletedDate", olderThan.Value));
                    }

                    // Optimize runs before the delete here, the opposite order from the
                    // one-argument overload. If either statement fails, the error is logged
                    // silently, Commit is skipped, and the outer catch below is not reached.
                    try
                    {
                        ((DatabaseConnectionDataSource)DataSource).ExecuteNonQuery(Queries.Optimize.Value, transaction, null, -1);

                        // The affected-row count is not used, so deleting zero rows still commits.
                        int nbRecord = DataSource.ExecuteNonQuery(query, transaction, parameters.ToArray(), -1);

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogSilentError(ex);
                    }
                }
                catch
                {
                    // Reached only by failures earlier in the outer try that are not caught inside
                    // it. It rolls back without logging anything.
                    DatabaseConnectionDataSource.Rollback(transaction);
                }
            }
        }

        #endregion
    }

}
