/*
 * Writes connection, VPN, macro-script and administration events as rows of the SQL Server
 * ConnectionLog table, and reads those rows back through filtered queries. It also reads and
 * deletes connection history and queries the server system log. Every database call goes through
 * the parent SQLServerConnectionDataSource exposed by the DataSource property. All insert
 * overloads share one 29-column INSERT statement and differ only in which values they bind. A row
 * written for an opened connection uses the caller's ResultID as its key so that
 * LogConnectionClosed can later update that same row. Most methods return early when
 * OfflineManager reports offline mode.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils.Android;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Provides methods specific to SQL Server for reading and managing logs.
    /// </summary>
    public class SQLServerLogSubDataSource : DatabaseLogSubDataSource
    {
        /// <summary>
        /// The placeholders are unnamed "?" marks, so values are matched by order: every insert
        /// overload must supply exactly 29 parameters in the same order as this column list. The
        /// names given to CreateParameter do not choose the column, so reordering either side
        /// silently shifts values into the wrong columns.
        /// </summary>
        private const string InsertConnectionLogQuery = "INSERT INTO dbo.ConnectionLog (\r\n" +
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
            "           ,[RepositoryID]\r\n" +
            ")\r\n VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SQLServerLogSubDataSource"/> class.
        /// </summary>
        public SQLServerLogSubDataSource()
            : base()
        {

        }

        #endregion

        #region Method Override

        /// <summary>
        /// Inserts the log into the data source.
        /// </summary>
        /// <param name="info">The info.</param>
        protected override void InsertLog(LogMacroScriptToolExecutionInfo info)
        {
            // Offline mode or a null info ends the call quietly, with no row written and no
            // exception.
            if (OfflineManager.IsOffline || info == null) return;

            // Connection is read without a null check here, and its members are used in the
            // parameter list below.
            Connection connection = info.Connection;

            // The security group comes from the inherited GetSecurityGoup helper and is stored in
            // the SecurityGroup column of the row.
            var sg = GetSecurityGoup(connection);
            // A fresh Guid is used as the key, so each call adds a new row. The message type is
            // fixed to LaunchMacroScriptTool, and the end times, Prompt, Cost, Data, CloseMode,
            // OpenMode and IsEmbedded are all written as DBNull. Each ToDBString call is given a
            // figure that differs by column (256, 512, 100 or 0).
            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("ID", Guid.NewGuid()),
                DataSource.CreateParameter("Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                DataSource.CreateParameter("MachineName", ToDBString(EnvironmentUtils.MachineName, 256)),
                DataSource.CreateParameter("Message", ToDBString(info.Message, 0)),
                DataSource.CreateParameter("MessageType", ConnectionLogMessage.LaunchMacroScriptTool),
                DataSource.CreateParameter("ConnectionName", ToDBString(GetConnectionName(connection), 512)),
                DataSource.CreateParameter("ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("ConnectionID", connection.ID),
                DataSource.CreateParameter("ConnectionUserName", ToDBString(ConnectionLogString(info.Connection, false), 256)),
                DataSource.CreateParameter("StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("EndDateTime", DBNull.Value),
                DataSource.CreateParameter("StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("EndDateTimeUTC", DBNull.Value),
                DataSource.CreateParameter("GroupName", ToDBString(GetConnectionGroup(connection), 0)),
                DataSource.CreateParameter("Comment", ToDBString(info.Comment, 0)),
                DataSource.CreateParameter("LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName, 256)),
                DataSource.CreateParameter("Prompt", DBNull.Value),
                DataSource.CreateParameter("SecurityGroup", sg),
                DataSource.CreateParameter("Cost", DBNull.Value),
                DataSource.CreateParameter("Data", DBNull.Value),
                DataSource.CreateParameter("UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("SupportClose", false),
                DataSource.CreateParameter("CloseMode", DBNull.Value),
                DataSource.CreateParameter("OpenMode", DBNull.Value),
                DataSource.CreateParameter("HostName", ToDBString(connection.HostExpanded, 256)),
                DataSource.CreateParameter("Application", ToDBString(ApplicationService.ApplicationName, 100)),
                DataSource.CreateParameter("Version", ToDBString(ApplicationService.Version, 100)),
                DataSource.CreateParameter("IsEmbedded", DBNull.Value),
                DataSource.CreateParameter("RepositoryID", ToDBGuid(this.DataSource.RepositoryID))
            };

            try
            {
                // Executes the shared INSERT with the positional parameter array built above.
                DataSource.ExecuteNonQuery(InsertConnectionLogQuery, parameters);
            }
            catch (Exception ex)
            {
                // HandleException only decides whether the error is also written to the silent
                // log. The exception is rethrown in every case, so the caller always sees the
                // failure.
                if (info.HandleException)
                    LogManager.LogSilentError(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts log entry specific to Administration module
        /// </summary>
        /// <param name="info"></param>
        protected override void InsertLog(LogAdministrationAuditInfo info)
        {
            // Offline mode or a null info ends the call with nothing written.
            if (OfflineManager.IsOffline || info == null) return;

            // A non-empty Name is appended to the message in brackets. For example, Message
            // "Deleted" with Name "Users" is stored as "Deleted [Users]". A null or empty Name
            // adds nothing.
            string nodeInfo = string.IsNullOrEmpty(info.Name) ? string.Empty : " [" + info.Name + "]";

            // Administration entries have no connection, so every connection-related column is
            // DBNull. The message type comes from info.LogMessage rather than a fixed value.
            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("ID", Guid.NewGuid()),
                DataSource.CreateParameter("Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                DataSource.CreateParameter("MachineName", ToDBString(EnvironmentUtils.MachineName, 256)),
                DataSource.CreateParameter("Message", ToDBString(info.Message + nodeInfo, 0)),
                DataSource.CreateParameter("MessageType", info.LogMessage),
                DataSource.CreateParameter("ConnectionName", DBNull.Value),
                DataSource.CreateParameter("ConnectionTypeName", DBNull.Value),
                DataSource.CreateParameter("ConnectionID", DBNull.Value),
                DataSource.CreateParameter("ConnectionUserName", DBNull.Value),
                DataSource.CreateParameter("StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("EndDateTime", DBNull.Value),
                DataSource.CreateParameter("StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("EndDateTimeUTC", DBNull.Value),
                DataSource.CreateParameter("GroupName", DBNull.Value),
                DataSource.CreateParameter("Comment", ToDBString(info.Comment, 0)),
                DataSource.CreateParameter("LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName, 256)),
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
                DataSource.CreateParameter("IsEmbedded", DBNull.Value),
                DataSource.CreateParameter("RepositoryID", ToDBGuid(this.DataSource.RepositoryID))
            };

            try
            {
                // Same shared INSERT as the other overloads; only the bound values differ.
                DataSource.ExecuteNonQuery(InsertConnectionLogQuery, parameters);
            }
            catch (Exception ex)
            {
                // The error is logged only when HandleException is set, and it is rethrown either
                // way.
                if (info.HandleException)
                    LogManager.LogSilentError(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts the specified log into the list.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="connectionLogMessage">The connection log message.</param>
        protected override void InsertLog(LogConnectionInfo info, ConnectionLogMessage connectionLogMessage)
        {
            // Offline mode or a null info returns without writing anything.
            if (OfflineManager.IsOffline || info == null) return;

            // The connection is used without a null check. Its name, type, ID, host and group fill
            // the connection columns.
            Connection connection = info.Connection;

            var sg = GetSecurityGoup(connection);
            // The caller chooses the message type. Unlike the macro-script overload, this one
            // stores the end times and Prompt from info. Prompt is bound as the raw value rather
            // than through ToDBString, and ConnectionUserName is given the figure 0 instead of
            // 256.
            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("ID", Guid.NewGuid()),
                DataSource.CreateParameter("Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                DataSource.CreateParameter("MachineName", ToDBString(EnvironmentUtils.MachineName, 256)),
                DataSource.CreateParameter("Message", ToDBString(info.Message, 0)),
                DataSource.CreateParameter("MessageType", connectionLogMessage),
                DataSource.CreateParameter("ConnectionName", ToDBString(GetConnectionName(connection), 512)),
                DataSource.CreateParameter("ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("ConnectionID", connection.ID),
                DataSource.CreateParameter("ConnectionUserName", ToDBString(ConnectionLogString(info.Connection, false), 0)),
                DataSource.CreateParameter("StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("EndDateTime", info.EndDateTime),
                DataSource.CreateParameter("StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("EndDateTimeUTC", info.EndDateTimeUtc),
                DataSource.CreateParameter("GroupName", ToDBString(GetConnectionGroup(connection), 0)),
                DataSource.CreateParameter("Comment", ToDBString(info.Comment, 0)),
                DataSource.CreateParameter("LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName, 256)),
                DataSource.CreateParameter("Prompt", info.Prompt),
                DataSource.CreateParameter("SecurityGroup", sg),
                DataSource.CreateParameter("Cost", DBNull.Value),
                DataSource.CreateParameter("Data", DBNull.Value),
                DataSource.CreateParameter("UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("SupportClose", false),
                DataSource.CreateParameter("CloseMode", DBNull.Value),
                DataSource.CreateParameter("OpenMode", DBNull.Value),
                DataSource.CreateParameter("HostName", ToDBString(connection.HostExpanded, 256)),
                DataSource.CreateParameter("Application", ToDBString(ApplicationService.ApplicationName, 100)),
                DataSource.CreateParameter("Version", ToDBString(ApplicationService.Version, 100)),
                DataSource.CreateParameter("IsEmbedded", DBNull.Value),
                DataSource.CreateParameter("RepositoryID", ToDBGuid(this.DataSource.RepositoryID))
            };

            try
            {
                // Inserts a new row keyed by a freshly generated Guid.
                DataSource.ExecuteNonQuery(InsertConnectionLogQuery, parameters);
            }
            catch (Exception ex)
            {
                // Only the logging of the error depends on HandleException; the rethrow always
                // happens.
                if (info.HandleException)
                    LogManager.LogSilentError(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts the specified log into the list.
        /// </summary>
        /// <param name="info">The info.</param>
        protected override void InsertLog(LogVPNClosedInfo info)
        {
            // Offline mode or a null info returns silently.
            if (OfflineManager.IsOffline || info == null) return;

            // The VPN entry is tied to this connection's ID, name and host in the row.
            Connection connection = info.Connection;

            var sg = GetSecurityGoup(connection);
            // The message type is fixed to VPNClosed, and both local and UTC end times are taken
            // from info. Prompt, Cost, Data, CloseMode, OpenMode and IsEmbedded are DBNull.
            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("ID", Guid.NewGuid()),
                DataSource.CreateParameter("Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                DataSource.CreateParameter("MachineName", ToDBString(EnvironmentUtils.MachineName, 256)),
                DataSource.CreateParameter("Message", ToDBString(info.Message, 0)),
                DataSource.CreateParameter("MessageType", ConnectionLogMessage.VPNClosed),
                DataSource.CreateParameter("ConnectionName", ToDBString(GetConnectionName(connection), 512)),
                DataSource.CreateParameter("ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("ConnectionID", connection.ID),
                DataSource.CreateParameter("ConnectionUserName", ToDBString(ConnectionLogString(info.Connection, false), 0)),
                DataSource.CreateParameter("StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("EndDateTime", info.EndDateTime),
                DataSource.CreateParameter("StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("EndDateTimeUTC", info.EndDateTimeUtc),
                DataSource.CreateParameter("GroupName", ToDBString(GetConnectionGroup(connection), 0)),
                DataSource.CreateParameter("Comment", ToDBString(info.Comment, 0)),
                DataSource.CreateParameter("LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName, 256)),
                DataSource.CreateParameter("Prompt", DBNull.Value),
                DataSource.CreateParameter("SecurityGroup", sg),
                DataSource.CreateParameter("Cost", DBNull.Value),
                DataSource.CreateParameter("Data", DBNull.Value),
                DataSource.CreateParameter("UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("SupportClose", false),
                DataSource.CreateParameter("CloseMode", DBNull.Value),
                DataSource.CreateParameter("OpenMode", DBNull.Value),
                DataSource.CreateParameter("HostName", ToDBString(connection.HostExpanded, 256)),
                DataSource.CreateParameter("Application", ToDBString(ApplicationService.ApplicationName, 100)),
                DataSource.CreateParameter("Version", ToDBString(ApplicationService.Version, 100)),
                DataSource.CreateParameter("IsEmbedded", DBNull.Value),
                DataSource.CreateParameter("RepositoryID", ToDBGuid(this.DataSource.RepositoryID))
            };

            try
            {
                // Writes a new row through the shared INSERT statement.
                DataSource.ExecuteNonQuery(InsertConnectionLogQuery, parameters);
            }
            catch (Exception ex)
            {
                // The error reaches the silent log only when HandleException is true; the rethrow
                // is unconditional.
                if (info.HandleException)
                    LogManager.LogSilentError(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts the specified log into the list.
        /// </summary>
        /// <param name="info">The info.</param>
        protected override void InsertLog(LogVPNOpenedInfo info)
        {
            // Offline mode or a null info returns silently.
            if (OfflineManager.IsOffline || info == null) return;

            // The connection supplies the name, type, ID, host and group columns.
            Connection connection = info.Connection;

            var sg = GetSecurityGoup(connection);
            // The message type is fixed to VPNOpened. Unlike the VPN-closed overload, both
            // end-time columns are DBNull because only the start is known at this point.
            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("ID", Guid.NewGuid()),
                DataSource.CreateParameter("Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                DataSource.CreateParameter("MachineName", ToDBString(EnvironmentUtils.MachineName, 256)),
                DataSource.CreateParameter("Message", ToDBString(info.Message, 0)),
                DataSource.CreateParameter("MessageType", ConnectionLogMessage.VPNOpened),
                DataSource.CreateParameter("ConnectionName", ToDBString(GetConnectionName(connection), 512)),
                DataSource.CreateParameter("ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("ConnectionID", connection.ID),
                DataSource.CreateParameter("ConnectionUserName", ToDBString(ConnectionLogString(info.Connection, false), 0)),
                DataSource.CreateParameter("StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("EndDateTime", DBNull.Value),
                DataSource.CreateParameter("StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("EndDateTimeUTC", DBNull.Value),
                DataSource.CreateParameter("GroupName", ToDBString(GetConnectionGroup(connection), 0)),
                DataSource.CreateParameter("Comment", ToDBString(info.Comment, 0)),
                DataSource.CreateParameter("LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName, 256)),
                DataSource.CreateParameter("Prompt", DBNull.Value),
                DataSource.CreateParameter("SecurityGroup", sg),
                DataSource.CreateParameter("Cost", DBNull.Value),
                DataSource.CreateParameter("Data", DBNull.Value),
                DataSource.CreateParameter("UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("SupportClose", false),
                DataSource.CreateParameter("CloseMode", DBNull.Value),
                DataSource.CreateParameter("OpenMode", DBNull.Value),
                DataSource.CreateParameter("HostName", ToDBString(connection.HostExpanded, 256)),
                DataSource.CreateParameter("Application", ToDBString(ApplicationService.ApplicationName, 100)),
                DataSource.CreateParameter("Version", ToDBString(ApplicationService.Version, 100)),
                DataSource.CreateParameter("IsEmbedded", DBNull.Value),
                DataSource.CreateParameter("RepositoryID", ToDBGuid(this.DataSource.RepositoryID))
            };

            try
            {
                // Writes a new row through the shared INSERT statement.
                DataSource.ExecuteNonQuery(InsertConnectionLogQuery, parameters);
            }
            catch (Exception ex)
            {
                // The error is logged only when HandleException is set, and is then rethrown.
                if (info.HandleException)
                    LogManager.LogSilentError(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts the specified log into the list.
        /// </summary>
        /// <param name="info">The info.</param>
        protected override void InsertLog(LogConnectionOpenedInfo info)
        {
            // Offline mode or a null info returns silently.
            if (OfflineManager.IsOffline || info == null) return;
            // This is the one insert overload that also returns quietly when the connection is
            // missing, instead of dereferencing it below.
            if (info.Connection == null) return;

            // The connection is guaranteed non-null from here on by the check above.
            Connection connection = info.Connection;

            var sg = GetSecurityGoup(connection);
            // The key is ResultID rather than a new Guid, so LogConnectionClosed can later find
            // this row with "where ID = ?". ConnectionUserName comes from info instead of
            // ConnectionLogString. This is the only overload that fills SupportClose, OpenMode
            // (the enum cast to int) and IsEmbedded from info. The end times stay DBNull until the
            // close update.
            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("ID", info.ResultID), //Used to be able to log close after app has crashed.
                DataSource.CreateParameter("Username", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                DataSource.CreateParameter("MachineName", ToDBString(EnvironmentUtils.MachineName, 256)),
                DataSource.CreateParameter("Message", ToDBString(info.Message, 0)),
                DataSource.CreateParameter("MessageType", ConnectionLogMessage.ConnectionOpened),
                DataSource.CreateParameter("ConnectionName", ToDBString(GetConnectionName(connection), 512)),
                DataSource.CreateParameter("ConnectionTypeName", ToDBString(connection.ConnectionTypeName, 512)),
                DataSource.CreateParameter("ConnectionID", connection.ID),
                DataSource.CreateParameter("ConnectionUserName", ToDBString(info.ConnectionUserName, 256)),
                DataSource.CreateParameter("StartDateTime", info.StartDateTime),
                DataSource.CreateParameter("EndDateTime", DBNull.Value),
                DataSource.CreateParameter("StartDateTimeUTC", info.StartDateTimeUtc),
                DataSource.CreateParameter("EndDateTimeUTC", DBNull.Value),
                DataSource.CreateParameter("GroupName", ToDBString(GetConnectionGroup(connection), 0)),
                DataSource.CreateParameter("Comment", ToDBString(info.Comment, 0)),
                DataSource.CreateParameter("LoggedUserName", ToDBString(SecurityManager.CurrentLoggedUserName, 256)),
                DataSource.CreateParameter("Prompt", ToDBString(info.Prompt, 0)),
                DataSource.CreateParameter("SecurityGroup", sg),
                DataSource.CreateParameter("Cost", DBNull.Value),
                DataSource.CreateParameter("Data", DBNull.Value),
                DataSource.CreateParameter("UserInfoID", ToDBString(SecurityManager.UserInfoID)),
                DataSource.CreateParameter("SupportClose", info.SupportClose),
                DataSource.CreateParameter("CloseMode", DBNull.Value),
                DataSource.CreateParameter("OpenMode", (int)info.OpenConnectionMode),
                DataSource.CreateParameter("HostName", ToDBString(connection.HostExpanded, 256)),
                DataSource.CreateParameter("Application", ToDBString(ApplicationService.ApplicationName, 100)),
                DataSource.CreateParameter("Version", ToDBString(ApplicationService.Version, 100)),
                DataSource.CreateParameter("IsEmbedded", info.IsEmbedded),
                DataSource.CreateParameter("RepositoryID", ToDBGuid(this.DataSource.RepositoryID))
            };

            try
            {
                // If ResultID repeats a key already in the table, the resulting database error
                // goes through the catch below.
                DataSource.ExecuteNonQuery(InsertConnectionLogQuery, parameters);
            }
            catch (Exception ex)
            {
                // The error is logged only when HandleException is set; the exception always
                // propagates.
                if (info.HandleException)
                    LogManager.LogSilentError(ex);
                throw;
            }
        }

        #endregion

        #region Override

        /// <summary>
        /// Gets if this sub datasource is supported.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is supported; otherwise, <c>false</c>.
        /// </value>
        public override bool IsSupported
        {
            get
            {
                // This SQL Server log source always reports itself as supported.
                return true;
            }
        }

        /// <summary>
        /// Gets wethler this sub datasource support removal of version history.
        /// </summary>
        public override bool IsVersionHistoryDeleteSupported
        {
            // Always true; DeleteHistory and DeleteEntryHistory below perform the removal.
            get { return true; }
        }

        /// <summary>
        /// Gets wethler this sub datasource support version history.
        /// </summary>
        public override bool IsVersionHistorySupported
        {
            // Always true; GetHistory and GetHistoryData below read the version history.
            get { return true; }
        }

        /// <summary>
        /// Gets the parent SQL Server data source.
        /// </summary>
        protected SQLServerConnectionDataSource DataSource
        {
            // Uses an "as" cast, so it yields null when Parent is not a
            // SQLServerConnectionDataSource. In that case every member that dereferences
            // DataSource throws a NullReferenceException.
            get { return Parent as SQLServerConnectionDataSource; }
        }

        /// <summary>
        /// Delete all enrties in the history where date is lower than the specified date.
        /// </summary>
        /// <param name="date">The date.</param>
        public override void DeleteEntryHistory(DateTime date)
        {
            // Forwards to the transactional helper, which runs the DeleteConnectionEntryHistory
            // and DeleteOrphanConnectionHistory commands.
            DeleteEntryHistory_(date);
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        public override void DeleteHistory()
        {
            // With no arguments, the helper deletes only history rows whose MessageType is
            // ConnectionDeleted, plus the orphan cleanup.
            DeleteHistory_();
        }

        /// <summary>
        /// Deletes all enrties in the history where date is lower than the specified date.
        /// </summary>
        /// <param name="date">The date.</param>
        public override void DeleteHistory(DateTime date)
        {
            // With only a date, the helper deletes rows whose MessageType is ConnectionDeleted and
            // whose DateTime is earlier than the given date.
            DeleteHistory_(null, null, date);
        }

        /// <summary>
        /// Deletes all the entries in the history that are associated with the specified connection id.
        /// </summary>
        /// <param name="connectionID">The connection ID.</param>
        public override void DeleteHistory(Guid connectionID)
        {
            // With only a connection ID, there is no MessageType restriction: every history row of
            // that connection is deleted.
            DeleteHistory_(connectionID);
        }

        /// <summary>
        /// Deletes the specified entry in the history.
        /// </summary>
        /// <param name="connectionID">The connection ID.</param>
        /// <param name="historyID">The history ID.</param>
        public override void DeleteHistory(Guid connectionID, Int32 historyID)
        {
            // Deletes the single history row matching both the connection ID and the history ID.
            DeleteHistory_(connectionID, historyID);
        }

        /// <summary>
        /// Gets the distinct group names from ConnectionLog table.
        /// </summary>
        /// <returns></returns>
        public override string[] GetGroupNames()
        {
            // Returns distinct group names, limited to the current repository's security group by
            // SurroundBySecurityGroup.
            return GetDistinctStrings("GroupName");
        }

        /// <summary>
        /// Gets the history.
        /// </summary>
        /// <param name="connectionID">The connection ID.</param>
        /// <returns></returns>
        public override ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            // Offline mode returns an empty array, while a failure below returns null, so callers
            // must handle both results.
            if (OfflineManager.IsOffline) return new ConnectionHistoryEntity[0] { };

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            // This single parameter is the only input to the command named "ConnectionHistory".
            parameters.Add(DataSource.CreateParameter("ConnectionID", connectionID));

            try
            {
                // GetData is given a command name rather than SQL text, and the resulting data is
                // converted into history entities.
                return LogConverterHelper.ToConnectionHistoryEntities(DataSource.GetData("ConnectionHistory", parameters.ToArray()));
            }
            catch (Exception ex)
            {
                // Errors are logged silently and become a null result instead of an exception.
                LogManager.LogSilentError(ex);
                return null;
            }

        }

        /// <summary>
        /// Gets the data of a specific entry in the history.
        /// </summary>
        /// <param name="connectionID">The connection ID.</param>
        /// <param name="historyID">The history ID.</param>
        /// <returns></returns>
        public override string GetHistoryData(Guid connectionID, Int32 historyID)
        {
            // Offline mode returns null, the same result as missing data or a failure.
            if (OfflineManager.IsOffline) return null;

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            // The parameters are added in the order ID, then ConnectionID, which is the order the
            // named command receives them.
            parameters.Add(DataSource.CreateParameter("ID", historyID));
            parameters.Add(DataSource.CreateParameter("ConnectionID", connectionID));

            try
            {
                // An empty or null stored value is returned as null. Any other value is decrypted
                // by the security provider, using the parent data source and the connection ID.
                string data = DataSource.ExecuteScalar<string>("ConnectionHistoryData", parameters.ToArray());
                if (string.IsNullOrEmpty(data))
                    return null;
                else
                    return SecurityProviderManager.Provider.Decrypt((IConnectionDataSource)Parent, connectionID, data);
            }
            catch (Exception ex)
            {
                // Errors, including decryption failures, are logged silently and reported as null.
                LogManager.LogSilentError(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the connection history deleted.
        /// </summary>
        /// <returns></returns>
        public override ConnectionHistoryEntity[] GetHistoryDeleted()
        {
            // Offline mode returns an empty array; a failure below returns null.
            if (OfflineManager.IsOffline) return new ConnectionHistoryEntity[0] { };
            
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            // The command receives the resource default repository ID first, followed by two
            // RepositoryID values, in this order.
            parameters.Add(DataSource.CreateParameter("DefaultRepositoryID", Resources.Strings.DefaultRepositoryID));
            parameters.Add(DataSource.CreateParameter("RepositoryID", ConnectionDefinitionManager.DefaultRepositoryID.ToString()));
            // Falls back to the default repository when the source's RepositoryID is null or
            // whitespace. In that case both RepositoryID parameters hold the same default value.
            parameters.Add(DataSource.CreateParameter("RepositoryID", !string.IsNullOrWhiteSpace(DataSource.RepositoryID) ? DataSource.RepositoryID : ConnectionDefinitionManager.DefaultRepositoryID.ToString()));
            
            try
            {
                return LogConverterHelper.ToConnectionHistoryEntities(DataSource.GetData("ConnectionHistoryDeleted", parameters.ToArray()));
            }
            catch (Exception ex)
            {
                // Unlike the other history readers, this one logs failures at debug level. It
                // returns null on failure.
                LogManager.LogDebug(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the log.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public override ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            // Offline mode returns an empty array before the filter is read; a null filter would
            // fail on the first property access below.
            if (OfflineManager.IsOffline) return new ConnectionLogEntity[0] { };

            // Each predicate is added together with its parameters, so the "?" marks and the
            // parameter list stay in the same order.
            List<string> predicateEntries = new List<string>();
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            if (filter.ConnectionID != null)
            {
                predicateEntries.Add("ConnectionID = ?");
                parameters.Add(DataSource.CreateParameter("ConnectionID", filter.ConnectionID));
            }

            // Both bounds are exclusive. EndDate is also compared against StartDateTime, so the
            // filter selects entries by when they started. The parameter names do not change which
            // column is compared.
            if (filter.StartDate.HasValue)
            {
                predicateEntries.Add("StartDateTime > ?");
                parameters.Add(DataSource.CreateParameter("StartDateTime", filter.StartDate));
            }

            if (filter.EndDate.HasValue)
            {
                predicateEntries.Add("StartDateTime < ?");
                parameters.Add(DataSource.CreateParameter("EndDateTime", filter.EndDate));
            }

            // The UTC bounds work the same way, and both compare against StartDateTimeUTC.
            if (filter.StartDateUTC.HasValue)
            {
                predicateEntries.Add("StartDateTimeUTC > ?");
                parameters.Add(DataSource.CreateParameter("StartDateTimeUTC", filter.StartDateUTC));
            }

            if (filter.EndDateUTC.HasValue)
            {
                predicateEntries.Add("StartDateTimeUTC < ?");
                parameters.Add(DataSource.CreateParameter("EndDateTimeUTC", filter.EndDateUTC));
            }

            // A single predicate holds two "?" marks, so the same user name is bound twice, in the
            // order Username then LoggedUserName. These values and the machine, connection and
            // logged-user names are passed to LIKE unchanged, unlike the fields from GroupName on,
            // which go through LikeEscapeString.
            if (!String.IsNullOrEmpty(filter.UserName))
            {
                predicateEntries.Add("(Username like ? OR LoggedUserName like ?)");
                parameters.Add(DataSource.CreateParameter("UserName", filter.UserName));
                parameters.Add(DataSource.CreateParameter("LoggedUserName", filter.UserName));
            }

            if (!String.IsNullOrEmpty(filter.MachineName))
            {
                predicateEntries.Add("MachineName like ?");
                parameters.Add(DataSource.CreateParameter("MachineName", filter.MachineName));
            }

            if (!String.IsNullOrEmpty(filter.ConnectionName))
            {
                predicateEntries.Add("ConnectionName like ?");
                parameters.Add(DataSource.CreateParameter("ConnectionName", filter.ConnectionName));
            }

            if (!String.IsNullOrEmpty(filter.LoggedUserName))
            {
                predicateEntries.Add("LoggedUserName like ?");
                parameters.Add(DataSource.CreateParameter("LoggedUserName", filter.LoggedUserName));
            }

            // Free-text fields from here on are passed through LikeEscapeString before being used
            // with LIKE.
            if (!String.IsNullOrEmpty(filter.GroupName))
            {
                predicateEntries.Add("GroupName like ?");
                parameters.Add(DataSource.CreateParameter("GroupName", LikeEscapeString(filter.GroupName, true, true)));
            }

            if (!String.IsNullOrEmpty(filter.Message))
            {
                predicateEntries.Add("Message like ?");
                parameters.Add(DataSource.CreateParameter("Message", LikeEscapeString(filter.Message, true, true)));
            }

            if (!String.IsNullOrEmpty(filter.Comment))
            {
                predicateEntries.Add("Comment like ?");
                parameters.Add(DataSource.CreateParameter("Comment", LikeEscapeString(filter.Comment, true, true)));
            }

            if (!String.IsNullOrEmpty(filter.Prompt))
            {
                predicateEntries.Add("Prompt like ?");
                parameters.Add(DataSource.CreateParameter("Prompt", LikeEscapeString(filter.Prompt, true, true)));
            }

            if (!String.IsNullOrEmpty(filter.ClosePrompt))
            {
                predicateEntries.Add("ClosePrompt like ?");
                parameters.Add(DataSource.CreateParameter("ClosePrompt", LikeEscapeString(filter.ClosePrompt, true, true)));
            }

            // Matches rows of the default repository or of the requested repository. Because this
            // block runs only for a non-empty ID, the whitespace fallback only applies to values
            // such as "   ", which resolve to the default repository.
            if (!String.IsNullOrEmpty(filter.RepositoryID))
            {
                predicateEntries.Add("(RepositoryID = ? OR RepositoryID = ?)");
                parameters.Add(DataSource.CreateParameter("RepositoryID", Daldevel.RemoteDesktopManager.Managers.ConnectionDefinitionManager.DefaultRepositoryID));
                parameters.Add(DataSource.CreateParameter("RepositoryID", ToDBGuid(!string.IsNullOrWhiteSpace(filter.RepositoryID) ? filter.RepositoryID : ConnectionDefinitionManager.DefaultRepositoryID.ToString())));
            }

            // A filter with no criteria returns an empty array rather than reading the whole
            // table.
            if (predicateEntries.Count == 0)
                return new ConnectionLogEntity[0] { };

            // Returns at most the 250 newest matching rows, ordered by StartDateTime.
            string aql =
@"Select top 250 ID, Username, MachineName, Message, MessageType, ConnectionName, ConnectionTypeName, ConnectionID, ConnectionUserName, StartDateTime, EndDateTime, GroupName, Comment, Prompt, LoggedUserName, RepositoryID
From ConnectionLog 
Where {0}
Order by StartDateTime desc";
            // The predicate list is combined by DatabaseConnectionDataSource.BuildPredicates and
            // inserted in place of {0}.
            aql = string.Format(aql, DatabaseConnectionDataSource.BuildPredicates(predicateEntries));

            // There is no try/catch here, so query errors propagate to the caller.
            return LogConverterHelper.ToConnectionLogEntities(DataSource.GetData(aql, parameters.ToArray()));

        }
        /// <summary>
        /// Gets the distinct machine names from ConnectionLog table.
        /// </summary>
        /// <returns></returns>
        public override string[] GetMachineNames()
        {
            // Returns distinct machine names, limited to the current security group.
            return GetDistinctStrings("MachineName");
        }

        /// <summary>
        /// Gets the opened connection info.
        /// </summary>
        /// <param name="connectionID">The connection ID.</param>
        /// <returns></returns>
        public override ConnectionLogEntity[] GetOpenedConnectionInfo(Guid connectionID)
        {
            // Offline mode returns null here, whereas GetOpenedConnections returns an empty array.
            if (OfflineManager.IsOffline) return null;

            // Returns the single most recent ConnectionOpened row for the connection, limited to
            // the two repository values and a start cutoff. The result is an array of at most one
            // entry.
            string query = "Select top 1 * From ConnectionLog Where MessageType = ? AND ConnectionID = ? AND StartDateTime > ? AND (RepositoryID = ? OR RepositoryID = ?) Order by StartDateTime desc";

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.AddRange(new IDbDataParameter[]{DataSource.CreateParameter("MessageType", (int)ConnectionLogMessage.ConnectionOpened), 
                DataSource.CreateParameter("ConnectionID", connectionID),
                DataSource.CreateParameter("StartDateTime", Utils.DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7)))}
                );

            // The first repository value is the default ID as a string, and the second is the
            // source's own repository or the default. A blank source repository makes both values
            // equal.
            parameters.Add(DataSource.CreateParameter("RepositoryID", ConnectionDefinitionManager.DefaultRepositoryID.ToString()));
            parameters.Add(DataSource.CreateParameter("RepositoryID", ToDBGuid(!string.IsNullOrWhiteSpace(DataSource.RepositoryID) ? DataSource.RepositoryID : ConnectionDefinitionManager.DefaultRepositoryID.ToString())));



            // No exception handling: database errors reach the caller.
            return LogConverterHelper.ToConnectionLogEntities(DataSource.GetData(query, parameters.ToArray()));
        }

        /// <summary>
        /// Gets the opened connections.
        /// </summary>
        /// <returns></returns>
        public override ConnectionLogEntity[] GetOpenedConnections()
        {
            // Offline mode returns an empty array.
            if (OfflineManager.IsOffline) return new ConnectionLogEntity[0] { };

            // Same ConnectionOpened query as GetOpenedConnectionInfo, but without a connection
            // filter or row limit, so it lists every matching open entry since the cutoff.
            string query = "Select * From ConnectionLog Where MessageType = ? AND StartDateTime > ? AND (RepositoryID = ? OR RepositoryID = ?) Order by StartDateTime desc";

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.AddRange(new IDbDataParameter[]{DataSource.CreateParameter("MessageType", (int)ConnectionLogMessage.ConnectionOpened), 
            DataSource.CreateParameter("StartDateTime", Utils.DateUtils.GetStartOfDay(DateTime.Now.AddDays(-7)))}
            );

            // Here the default repository ID goes through ToDBGuid, unlike the string form used in
            // GetOpenedConnectionInfo.
            parameters.Add(DataSource.CreateParameter("RepositoryID", ToDBGuid(ConnectionDefinitionManager.DefaultRepositoryID.ToString())));
            parameters.Add(DataSource.CreateParameter("RepositoryID", ToDBGuid(!string.IsNullOrWhiteSpace(DataSource.RepositoryID) ? DataSource.RepositoryID : ConnectionDefinitionManager.DefaultRepositoryID.ToString())));


            // Errors propagate because there is no try/catch.
            return LogConverterHelper.ToConnectionLogEntities(DataSource.GetData(query, parameters.ToArray()));
        }

        /// <summary>
        /// Gets the log messages from server.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public override LogMessageEntity[] GetServerLogs(LogServerFilter filter)
        {
            // A null filter returns an empty array. There is no offline check in this method.
            if (filter == null) return new LogMessageEntity[0] { };

            List<string> predicateEntries = new List<string>();
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            // Parameters here are created with an explicit SqlDbType and then given their value,
            // instead of taking the type from the value.
            if (filter.Category.HasValue == true)
            {
                predicateEntries.Add("Category = ?");
                IDbDataParameter categoryParameter = DataSource.CreateParameter("Category", SqlDbType.Int);
                categoryParameter.Value = filter.Category.Value;
                parameters.Add(categoryParameter);

            }
            if (filter.MessageType.HasValue == true)
            {
                predicateEntries.Add("MessageType = ?");
                IDbDataParameter messageTypeParameter = DataSource.CreateParameter("MessageType", SqlDbType.Int);
                messageTypeParameter.Value = filter.MessageType.Value;
                parameters.Add(messageTypeParameter);
            }

            // The user name and text filters are escaped through LikeEscapeString and sized 256
            // and 1000 respectively.
            if (String.IsNullOrEmpty(filter.UserName) == false)
            {
                predicateEntries.Add("UserName like ?");
                IDbDataParameter usernameParameter = DataSource.CreateParameter("UserName", SqlDbType.NVarChar, 256);
                usernameParameter.Value = LikeEscapeString(filter.UserName, true, true);
                parameters.Add(usernameParameter);
            }

            if (String.IsNullOrEmpty(filter.Text) == false)
            {
                predicateEntries.Add("Text like ?");
                IDbDataParameter textParameter = DataSource.CreateParameter("Text", SqlDbType.NVarChar, 1000);
                textParameter.Value = LikeEscapeString(filter.Text, true, true);
                parameters.Add(textParameter);
            }

            // With both dates set, the range is inclusive. ToDate is moved to the last millisecond
            // of its day: a ToDate at 00:00 becomes 23:59:59.999 of the same day, so entries
            // logged that day are included.
            if (filter.FromDate != null && filter.ToDate != null)
            {
                predicateEntries.Add("DateTime >= ?");
                predicateEntries.Add("DateTime <= ?");

                IDbDataParameter fromDateParameter = DataSource.CreateParameter("DateTimeFrom", SqlDbType.DateTime);
                fromDateParameter.Value = filter.FromDate.Value;
                parameters.Add(fromDateParameter);

                IDbDataParameter toDateParameter = DataSource.CreateParameter("DateTimeTo", SqlDbType.DateTime);
                toDateParameter.Value = filter.ToDate.Value.AddDays(1).AddMilliseconds(-1);
                parameters.Add(toDateParameter);
            }
            else if (filter.FromDate != null)
            {
                predicateEntries.Add("DateTime >= ?");

                IDbDataParameter fromDateParameter = DataSource.CreateParameter("DateTimeFrom", SqlDbType.DateTime);
                fromDateParameter.Value = filter.FromDate.Value;
                parameters.Add(fromDateParameter);
            }
            else if (filter.ToDate != null)
            {
                predicateEntries.Add("DateTime <= ?");

                IDbDataParameter toDateParameter = DataSource.CreateParameter("DateTimeTo", SqlDbType.DateTime, -1);
                toDateParameter.Value = filter.ToDate.Value.AddDays(1).AddMilliseconds(-1);
                parameters.Add(toDateParameter);
            }

            //RDMS
            if (DataSource.IsRDMSMode == false || String.IsNullOrEmpty(filter.RepositoryID) == false)
            {
                predicateEntries.Add("(RepositoryID = ? OR RepositoryID = ?)");

                parameters.Add(DataSource.CreateParameter("RepositoryID", ConnectionDefinitionManager.DefaultRepositoryID));
                var repositoryValue = ToDBGuid(!string.IsNullOrWhiteSpace(filter.RepositoryID) ? filter.RepositoryID : ConnectionDefinitionManager.DefaultRepositoryID.ToString());
                parameters.Add(DataSource.CreateParameter("RepositoryID", repositoryValue));
            }
            
            // Returns at most 250 rows. The Text column is exposed as [Data] for the converter.
            string query =
@"
SELECT top 250 ID, DateTime, ID, Category, MessageType, Username, MachineName, Severity, ConnectionName, HostName, ApplicationName, [Version], Text as [Data]
FROM [ServerSystemLog]
";

            // Aggregate throws on an empty sequence, so the join only runs when there is at least
            // one predicate. Without predicates the query has no WHERE or ORDER BY.
            if (predicateEntries.Count > 0)
            {
                // Predicates are joined with " AND ". For example, two entries become "Category =
                // ? AND MessageType = ?".
                query = String.Format("{0}WHERE {1} ORDER BY DateTime desc", query, predicateEntries.Aggregate((s1, s2) => String.Format("{0} AND {1}", s1, s2)));
            }

            // Errors propagate to the caller.
            return LogConverterHelper.ToLogMessageEntities(DataSource.GetData(query, parameters.ToArray()));
        }

        /// <summary>
        /// Gets the distinct user names from ConnectionLog table.
        /// </summary>
        /// <returns></returns>
        public override string[] GetUserNames()
        {
            // Returns distinct Windows user names, limited to the current security group.
            return GetDistinctStrings("Username");
        }

        /// <summary>
        /// Logs the connection close information.
        /// </summary>
        /// <param name="info">The info.</param>
        public override void LogConnectionClosed(LogConnectionClosedInfo info)
        {
            // Offline mode or a null info returns silently.
            if (OfflineManager.IsOffline || info == null) return;

            // The variable named windowsUserName holds the value bound to StartDateTime, and
            // subWindowsUserName holds the value bound to Username.
            object windowsUserName = System.DBNull.Value;
            string subWindowsUserName = null;

            // For an app-crash close, StartDateTime is set to DBNull and Username to a null
            // string. For any other mode, the row gets info.StartDateTime and the current Windows
            // user name.
            if (info.CloseMode != LogConnectionClosedMode.ClosedByLog_AppCrashed)
            {
                windowsUserName = info.StartDateTime;
                subWindowsUserName = SecurityManager.CurrentWindowsUserName;
            }

            // The order must match the SET list below, ending with the ID used by the WHERE
            // clause.
            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("EndDateTime", info.EndDateTime),
                DataSource.CreateParameter("EndDateTimeUTC", info.EndDateTimeUtc),
                DataSource.CreateParameter("StartDateTime", windowsUserName),
                DataSource.CreateParameter("Username", ToDBString(subWindowsUserName, 256)),
                DataSource.CreateParameter("CloseMode", info.CloseMode),
                DataSource.CreateParameter("ClosePrompt", info.ClosePrompt),
                DataSource.CreateParameter("ActiveTime", info.ActiveTime),
                DataSource.CreateParameter("ID", info.ResultID)
            };

            // Updates the row whose ID equals ResultID, which is the key written by the
            // ConnectionOpened insert. If no row has that ID, nothing is changed and no error is
            // raised.
            string query =
            "update ConnectionLog" +
		    " set EndDateTime = ?" +
		    ",EndDateTimeUTC = ?" +
		    ",StartDateTime = ?" +
		    ",Username = ?" +
		    ",CloseMode = ?" +
		    ",ClosePrompt = ?" +
		    ",ActiveTime = ?" +
		    " where ID = ?"
		    ;

            try
            {
                DataSource.ExecuteNonQuery(query, parameters);
            }
            catch (Exception ex)
            {
                // The error is logged only when HandleException is set, and is always rethrown.
                if (info.HandleException)
                    LogManager.LogSilentError(ex);
                throw;
            }
        }

        /// <summary>
        /// Updates the log.
        /// </summary>
        /// <param name="connectionLog">The connection log.</param>
        public override void UpdateLog(Business.Entities.ConnectionLogEntity connectionLog)
        {
            // Offline mode or a null entity returns silently.
            if (OfflineManager.IsOffline || connectionLog == null) return;

            // Only Status goes through ToDBString; Comment, Prompt and ClosePrompt are bound as
            // they are. The parameter order follows the SET list, with ID last.
            IDbDataParameter[] parameters = new IDbDataParameter[]
            {
                DataSource.CreateParameter("Status", ToDBString(connectionLog.Status, 50)),
                DataSource.CreateParameter("Comment", connectionLog.Comment),
                DataSource.CreateParameter("Prompt", connectionLog.Prompt),
                DataSource.CreateParameter("ClosePrompt", connectionLog.ClosePrompt),
                DataSource.CreateParameter("ID", connectionLog.ID)
            };

            // Updates only these four columns of the row matching the entity's ID.
            string query = "update ConnectionLog set Status = ?, Comment = ?, Prompt = ?, ClosePrompt = ? where ID = ?";

            try
            {
                DataSource.ExecuteNonQuery(query, parameters);
            }
            catch (Exception ex)
            {
                // Unlike the inserts and the close update, failures here are logged silently and
                // swallowed, so the caller cannot tell whether the update happened.
                LogManager.LogSilentError(ex);
            }
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Surrounds the by security group.
        /// </summary>
        /// <param name="whereText">The where text.</param>
        /// <param name="whereParameters">The where parameters.</param>
        /// <param name="predicateEnabled">if set to <c>true</c> [predicate enabled].</param>
        /// <returns></returns>
        private string SurroundBySecurityGroup(string whereText, List<IDbDataParameter> whereParameters, bool predicateEnabled = true)
        {
            // When the parent's repository ID converts to DBNull, the filter becomes
            // "SecurityGroup IS NULL" with no parameter. Otherwise it becomes "SecurityGroup = ?"
            // and one parameter is added.
            object sqlParamSecurityGroup = ToDBGuid(Parent.RepositoryID);

            // predicateEnabled chooses whether this clause starts the WHERE clause or is appended
            // with AND. For example, "Select distinct GroupName from ConnectionLog" becomes that
            // text followed by "where (SecurityGroup = ? )".
            whereText += predicateEnabled ? "\r\n where " : "\r\n and ";

            whereText += (sqlParamSecurityGroup == DBNull.Value) ? "(SecurityGroup IS NULL ) " : "(SecurityGroup = ? ) ";
            if (sqlParamSecurityGroup != DBNull.Value)
            {
                // The parameter is added only when a "?" was written, so the placeholder and
                // parameter counts always match.
                whereParameters.Add(DataSource.CreateParameter("RepositoryID", sqlParamSecurityGroup));
            }

            return whereText;
        }

        /// <summary>
        /// Deletes all enrties in the history where date is lower than the specified date.
        /// </summary>
        private void DeleteEntryHistory_(DateTime? date = null)
        {
            // Offline mode returns silently.
            if (OfflineManager.IsOffline) return;

            // A missing date means nothing is deleted.
            if (!date.HasValue)
                return;

            // A dedicated connection is opened so that both commands share one transaction.
            using (IDbConnection dbConnection = this.DataSource.CreateDbConnection())
            {
                dbConnection.Open();
                IDbTransaction transaction = dbConnection.BeginTransaction();

                try
                {
                    // Entries older than the date are removed first, then orphaned history, inside
                    // the same transaction.
                    this.DataSource.ExecuteNonQuery("DeleteConnectionEntryHistory", transaction, new[] { this.DataSource.CreateParameter("DateTime", date) });
                    ((DatabaseConnectionDataSource)this.DataSource).ExecuteNonQuery("DeleteOrphanConnectionHistory", transaction);

                    // Commits only after both commands succeed.
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    // On any failure both deletions are rolled back, and the error is logged at
                    // debug level and not rethrown, so callers cannot tell that the deletion
                    // failed.
                    DatabaseConnectionDataSource.Rollback(transaction);
                    LogManager.LogDebug(e);
                }
            }
        }

        /// <summary>
        /// Deletes the whole history or an history entry for the specified connection and history ID.
        /// </summary>
        /// <param name="connectionID">The connection ID.</param>
        /// <param name="historyID">The history ID.</param>
        /// <param name="date">The date.</param>
        private void DeleteHistory_(Guid? connectionID = null, Int32? historyID = null, DateTime? date = null)
        {
            // Offline mode returns silently.
            if (OfflineManager.IsOffline) return;

            var parameters = new List<IDbDataParameter>();
            string query = "DELETE FROM [dbo].[ConnectionHistory]";
            // The first predicate is prefixed with " Where " and later ones with " AND ".
            string operatorString = " Where ";

            using (IDbConnection dbConnection = this.DataSource.CreateDbConnection())
            {
                dbConnection.Open();
                IDbTransaction transaction = dbConnection.BeginTransaction();

                try
                {
                    // When neither a connection nor a history ID is given, only rows whose
                    // MessageType is ConnectionDeleted are targeted. This applies both to the full
                    // delete and to the date-only delete.
                    if (!connectionID.HasValue && !historyID.HasValue)
                    {
                        query += operatorString;
                        // The enum value is written into the SQL as an integer literal, not bound
                        // as a parameter.
                        query += $"[MessageType] = {(int)ConnectionLogMessage.ConnectionDeleted}";
                        operatorString = " AND ";
                    }

                    if (connectionID.HasValue)
                    {
                        query += operatorString;
                        query += "[ConnectionID] = ?";
                        operatorString = " AND ";
                        // Connection ID parameters are added in the same order as their "?" marks.
                        parameters.Add(this.DataSource.CreateParameter("ConnectionID", connectionID.Value));
                    }

                    if (historyID.HasValue)
                    {
                        query += operatorString;
                        query += "[ID] = ?";
                        parameters.Add(this.DataSource.CreateParameter("ID", historyID.Value));
                    }

                    if (date.HasValue)
                    {
                        query += operatorString;
                        query += "[DateTime] < ?";
                        // The date bound is exclusive: rows exactly at the given DateTime are
                        // kept.
                        parameters.Add(this.DataSource.CreateParameter("DateTime", date.Value));
                    }

                    //delete orphaned data
                    ((DatabaseConnectionDataSource)this.DataSource).ExecuteNonQuery("DeleteOrphanConnectionHistory", transaction);
                    
                    //delete history
                    this.DataSource.ExecuteNonQuery(query, transaction, parameters.ToArray());
				    // Both deletions are committed together.
				    transaction.Commit();
                }
                catch (Exception e)
                {
                    // Rolls back both deletions, logs the error at debug level and returns
                    // normally.
                    DatabaseConnectionDataSource.Rollback(transaction);
                    LogManager.LogDebug(e);
                }
            }
        }

        /// <summary>
        /// Gets the distinct strings for a collumn for a data source
        /// </summary>
        private string[] GetDistinctStrings(string collumn)
        {
            // The column name is inserted directly into the SQL text. Within this class it is only
            // called with the fixed names GroupName, MachineName and Username.
            string query = String.Format("Select distinct {0} from ConnectionLog", collumn);

            List<IDbDataParameter> whereParameters = new List<IDbDataParameter>();

            // Appends the security-group WHERE clause and, when needed, its parameter.
            query = SurroundBySecurityGroup(query, whereParameters);
            
            // GetDataStrings runs the query and returns the distinct values as a string array.
            return DataSource.GetDataStrings(query, whereParameters.ToArray());
        }



        #endregion

    }
}
