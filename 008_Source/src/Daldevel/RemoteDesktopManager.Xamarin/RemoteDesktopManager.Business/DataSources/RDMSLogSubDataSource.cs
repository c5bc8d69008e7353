/*
 * Routes log, history and audit operations for a connection data source to the server client
 * exposed by its parent RDMSConnectionDataSource. Most public overrides first return early in
 * offline mode, then forward their arguments to DataSource.Client. The history deletion overloads
 * all feed private helpers that take a nullable connection ID, history ID and date, with null
 * standing for whichever part a caller does not narrow. Each protected InsertLog overload builds a
 * LogEntryEntity from an info object, stamped with the current Windows user and local machine
 * name. It then hands the entity to the private InsertLog, which sends it through AddLogEntry.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSLogSubDataSource : DatabaseLogSubDataSource
    {
		#region Constructors

		/// <summary>
		/// No setup is done here; the parent data source is reached later, on demand, through the
		/// DataSource property.
		/// </summary>
		public RDMSLogSubDataSource()
		{
			
		}

		#endregion

        #region Public Methods

        /// <summary>
        /// Date-based entry history removal goes to the server's truncate call, not to
        /// DeleteHistory with a date, so the two date overloads reach different client methods.
        /// </summary>
        public override void DeleteEntryHistory(DateTime date)
        {
            TruncateHistory(date);
        }

        public override void DeleteHistory()
        {
            // All three filters are null, so the client receives no connection, history ID or
            // date.
            DeleteHistory(default(Guid?), null, null);
        }

        public override void DeleteHistory(Guid connectionID)
        {
            DeleteHistory(connectionID, null, null);
        }

        /// <summary>
        /// Only the date is passed; connection and history ID stay null.
        /// </summary>
        public override void DeleteHistory(DateTime date)
        {
            DeleteHistory(default(Guid?), null, date);
        }

        public override void DeleteHistory(Guid connectionID, int historyID)
        {
            DeleteHistory(connectionID, historyID, null);
        }

        public override void EntriesDeleteHistory()
        {
            // Servers that lack SupportsEntriesDeleteHistory get the plain DeleteHistory request
            // instead, so the call still removes history through the older endpoint.
            if (DataSource.ServerInfo.SupportsEntriesDeleteHistory)
            {
                EntriesDeleteHistory(default(Guid?), null, null);
            }
            else
            {
                DeleteHistory();
            }
        }

        public override void EntriesDeleteHistory(Guid connectionID)
        {
            // Same fallback as the parameterless overload, narrowed to one connection.
            if (DataSource.ServerInfo.SupportsEntriesDeleteHistory)
            {
                EntriesDeleteHistory(connectionID, null, null);
            }
            else
            {
                DeleteHistory(connectionID);
            }
        }

        public override string[] GetGroupNames()
        {
            // No offline guard here; the request goes straight to the client.
            return DataSource.Client.GetGroupNames();
        }

        public override ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            // Offline mode yields null rather than an empty array, so callers must check for null.
            if (OfflineManager.IsOffline) return null;
            return DataSource.Client.GetHistory(connectionID);
        }

        public override string GetHistoryData(Guid connectionID, int historyID)
        {
            if (OfflineManager.IsOffline) return null;

            // The server returns stored history data in encrypted form; null or empty text is
            // mapped to null before decryption, so Decrypt only ever sees non-empty input.
            var result = DataSource.Client.GetHistoryData(connectionID, historyID);
            if (string.IsNullOrEmpty(result)) return null;
            // The explicit cast throws InvalidCastException if Parent does not implement
            // IConnectionDataSource.
            return SecurityProviderManager.Provider.Decrypt((IConnectionDataSource)Parent, connectionID, result);
        }

        public override ConnectionHistoryEntity[] GetHistoryDeleted()
        {
            if (OfflineManager.IsOffline) return null;
            return DataSource.Client.GetHistoryDeleted();
        }

        public override ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            // Unlike the history getters, offline mode returns an empty array here, so callers can
            // enumerate without a null check.
            if (OfflineManager.IsOffline) return new ConnectionLogEntity[0];

            // The caller's LogFilter is copied field by field into the server's filter entity;
            // ConnectionID is written to ConnectionId.
            var logFilter = new Business.Entities.LogFilterEntity();

            logFilter.ConnectionId = filter.ConnectionID;
            logFilter.StartDate = filter.StartDate;
            logFilter.EndDate = filter.EndDate;
            logFilter.StartDateUTC = filter.StartDateUTC;
            logFilter.EndDateUTC = filter.EndDateUTC;
            logFilter.LoggedUserName = filter.LoggedUserName;
            logFilter.MachineName = filter.MachineName;
            logFilter.ConnectionName = filter.ConnectionName;
            logFilter.UserName = filter.UserName;
            logFilter.GroupName = filter.GroupName;
            logFilter.Message = filter.Message;
            logFilter.Comment = filter.Comment;
            logFilter.Prompt = filter.Prompt;
            logFilter.ClosePrompt = filter.ClosePrompt;

            // The repository ID is held as a string on the filter and only converted to a Guid
            // when non-empty; otherwise the entity keeps its default.
            if (!string.IsNullOrEmpty(filter.RepositoryID))
            {
                logFilter.RepositoryID = filter.RepositoryID.ToGuid();
            }

            // Server log entries are converted back to ConnectionLogEntity objects before
            // returning.
            return LogConverterHelper.ToConnectionLogEntities(DataSource.Client.GetLogEntries(logFilter));
        }

        public override LoginAttemptEntity[] GetLoginAttempt(Entities.LoginAttemptFilterEntity filter)
        {
            // A null filter returns null without contacting the server; there is no offline check.
            if (filter == null) return null;
            return DataSource.Client.GetLoginAttempt(filter);
        }

        public override string[] GetMachineNames()
        {
            return DataSource.Client.GetMachineNames();
        }

        public override ConnectionLogEntity[] GetOpenedConnectionInfo(Guid connectionID)
        {
            if (OfflineManager.IsOffline) return null;
            return DataSource.Client.GetOpenedConnectionInfo(connectionID);
        }

        public override Entities.ConnectionLogEntity[] GetOpenedConnections()
        {
            return DataSource.Client.GetOpenedConnections();
        }

        public override string[] GetRemoteProfilerLogs()
        {
            // IsRemoteProfilerSupported is always true in this class, so this guard only takes
            // effect in a subclass that overrides it.
            if (!IsRemoteProfilerSupported) return null;

            try
            {
                return DataSource.Client.GetLogProfilers();
            }
            catch
            {
                return null;
            }
        }

        public override LogMessageEntity[] GetServerLogs(LogServerFilter filter)
        {
            // A null filter returns null without a server call.
            if (filter == null) return null;
            return DataSource.Client.GetLogMessages(filter);
        }

        public override string[] GetUserNames()
        {
            return DataSource.Client.GetUserNames();
        }

        public override void LogConnectionClosed(LogConnectionClosedInfo info)
        {
            if (OfflineManager.IsOffline || info == null) return;

            // A missing end time falls back to local DateTime.Now, not UTC; the client's return
            // value is not used.
            var endDateTime = info.EndDateTime;
            if (endDateTime == null) endDateTime = DateTime.Now;

            var r = DataSource.Client.UpdateLogEntryEnd(info, endDateTime.Value, info.ClosePrompt);
        }

        public override void UpdateLog(ConnectionLogEntity connectionLog)
        {
            // Null input is ignored; the entity is converted to the server's log entry form and
            // sent without an offline check.
            if (connectionLog == null) return;
            Business.Entities.LogEntryEntity e = LogConverterHelper.ToLogEntryEntity(connectionLog);
            DataSource.Client.UpdateLogEntry(e);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Audit entries have no connection, so the connection ID is Guid.Empty, name fields are
        /// empty strings and optional fields are null; SetRepositoryID is not called, leaving
        /// RepositoryID at its default.
        /// </summary>
        protected override void InsertLog(LogAdministrationAuditInfo info)
        {
            if (OfflineManager.IsOffline || info == null) return;

            var log = new Business.Entities.LogEntryEntity();

            log.ID = Guid.NewGuid();
            // User and machine are those of the local process writing the log, not the
            // connection's host.
            log.UserName = SecurityManager.CurrentWindowsUserName;
            log.MachineName = Environment.MachineName;
            log.Message = info.Message;
            log.MessageType = info.LogMessage;
            log.ConnectionName = string.Empty;
            log.ConnectionTypeName = string.Empty;
            log.ConnectionID = Guid.Empty;
            log.ConnectionUserName = null;
            log.Comment = info.Comment;
            log.StartDateTime = info.StartDateTime;
            log.EndDateTime = default(DateTime?);
            log.GroupName = string.Empty;
            log.Prompt = null;
            log.SecurityGoup = string.Empty;
            log.SupportClose = default(bool?);
            log.CloseMode = default(int?);
            log.OpenMode = default(int?);
            log.HostName = string.Empty;
            log.IsEmbedded = default(bool?);

            InsertLog(log);
        }

        /// <summary>
        /// info.Connection must be non-null, since its members are read directly below; the message
        /// type is fixed to VPNClosed and only the start time is recorded.
        /// </summary>
        protected override void InsertLog(LogVPNClosedInfo info)
        {
            if (OfflineManager.IsOffline || info == null) return;

            var connection = info.Connection;
            // The as cast gives null if GetSecurityGoup returns anything other than a string.
            var securityGoup = GetSecurityGoup(connection) as string;

            var log = new Business.Entities.LogEntryEntity();

            log.ID = Guid.NewGuid();
            log.UserName = SecurityManager.CurrentWindowsUserName;
            log.MachineName = Environment.MachineName;
            log.Message = info.Message;
            log.MessageType = ConnectionLogMessage.VPNClosed;
            log.ConnectionName = GetConnectionName(connection);
            log.ConnectionTypeName = connection.ConnectionTypeName;
            log.ConnectionID = connection.ID;
            log.ConnectionUserName = Provider.GetConnectionUserName(connection, false);
            log.Comment = info.Comment;
            log.StartDateTime = info.StartDateTime;
            log.EndDateTime = null;
            log.GroupName = GetConnectionGroup(connection);
            log.Prompt = null;
            log.SecurityGoup = securityGoup;
            log.SupportClose = null;
            log.CloseMode = null;
            log.OpenMode = null;
            log.HostName = connection.Host;
            log.IsEmbedded = null;

            SetRepositoryID(info, log);
            InsertLog(log);
        }

        /// <summary>
        /// Mirrors the VPN closed overload, with the message type fixed to VPNOpened.
        /// </summary>
        protected override void InsertLog(LogVPNOpenedInfo info)
        {
            if (OfflineManager.IsOffline || info == null) return;

            var connection = info.Connection;
            var securityGoup = GetSecurityGoup(connection) as string;

            var log = new Business.Entities.LogEntryEntity();

            log.ID = Guid.NewGuid();
            log.UserName = SecurityManager.CurrentWindowsUserName;
            log.MachineName = Environment.MachineName;
            log.Message = info.Message;
            log.MessageType = ConnectionLogMessage.VPNOpened;
            log.ConnectionName = GetConnectionName(connection);
            log.ConnectionTypeName = connection.ConnectionTypeName;
            log.ConnectionID = connection.ID;
            log.ConnectionUserName = Provider.GetConnectionUserName(connection, false);
            log.Comment = info.Comment;
            log.StartDateTime = info.StartDateTime;
            log.EndDateTime = null;
            log.GroupName = GetConnectionGroup(connection);
            log.Prompt = null;
            log.SecurityGoup = securityGoup;
            log.SupportClose = null;
            log.CloseMode = null;
            log.OpenMode = null;
            log.HostName = connection.Host;
            log.IsEmbedded = null;

            SetRepositoryID(info, log);
            InsertLog(log);
        }

        /// <summary>
        /// The message type comes from the caller rather than being fixed.
        /// </summary>
        protected override void InsertLog(LogConnectionInfo info, ConnectionLogMessage connectionLogMessage)
        {
            if (info == null) return;

            // Attachment-updated and permissions-changed events are dropped before the offline
            // check, so they are never sent to the server in any mode.
            if (info is LogConnectionAttachmentUpdatedInfo ||
                info is LogConnectionPermissionsChangedInfo)
                return;

            if (OfflineManager.IsOffline) return;

            var connection = info.Connection;
            var securityGoup = GetSecurityGoup(connection) as string;

            var log = new Business.Entities.LogEntryEntity();

            log.ID = Guid.NewGuid();
            log.UserName = SecurityManager.CurrentWindowsUserName;
            log.MachineName = Environment.MachineName;
            log.Message = info.Message;
            log.MessageType = connectionLogMessage;
            log.ConnectionName = GetConnectionName(connection);
            log.ConnectionTypeName = connection.ConnectionTypeName;
            log.ConnectionID = connection.ID;
            log.ConnectionUserName = Provider.GetConnectionUserName(connection, false);
            log.StartDateTime = info.StartDateTime;
            // This is the only overload that copies an end time from the info object; SupportClose
            // is set to false.
            log.EndDateTime = info.EndDateTime;
            log.Comment = info.Comment;
            log.GroupName = GetConnectionGroup(connection);
            log.Prompt = info.Prompt;
            log.SecurityGoup = securityGoup;
            log.SupportClose = false;
            log.CloseMode = null;
            log.OpenMode = null;
            log.HostName = connection.Host;
            log.IsEmbedded = null;

            SetRepositoryID(info, log);
            InsertLog(log);
        }

        /// <summary>
        /// Macro, script or tool runs are logged with a fixed message type and no end time.
        /// </summary>
        protected override void InsertLog(LogMacroScriptToolExecutionInfo info)
        {
            if (OfflineManager.IsOffline || info == null) return;

            var connection = info.Connection;
            var securityGoup = GetSecurityGoup(connection) as string;

            var log = new Business.Entities.LogEntryEntity();

            log.ID = Guid.NewGuid();
            log.UserName = SecurityManager.CurrentWindowsUserName;
            log.MachineName = Environment.MachineName;
            log.Message = info.Message;
            log.MessageType = ConnectionLogMessage.MacroScriptToolExecution;
            log.ConnectionName = GetConnectionName(connection);
            log.ConnectionTypeName = connection.ConnectionTypeName;
            log.ConnectionID = connection.ID;
            log.ConnectionUserName = Provider.GetConnectionUserName(connection, false);
            log.StartDateTime = info.StartDateTime;
            log.EndDateTime = null;
            log.GroupName = GetConnectionGroup(connection);
            log.Comment = info.Comment;
            log.Prompt = null;
            log.SecurityGoup = securityGoup;
            log.SupportClose = false;
            log.CloseMode = null;
            log.OpenMode = null;
            log.HostName = connection.Host;
            log.IsEmbedded = null;

            SetRepositoryID(info, log);
            InsertLog(log);
        }

        protected override void InsertLog(LogConnectionOpenedInfo info)
        {
            if (OfflineManager.IsOffline || info == null) return;

            var connection = info.Connection;
            var securityGoup = GetSecurityGoup(connection) as string;

            var log = new Business.Entities.LogEntryEntity();

            // When the caller supplies ResultID, the entry is stored under that ID, so the caller
            // already knows it; otherwise a new GUID is generated.
            if (!info.ResultID.HasValue)
            {
                log.ID = Guid.NewGuid();
            }
            else
            {
                log.ID = info.ResultID.Value;
            }

            log.UserName = SecurityManager.CurrentWindowsUserName;
            log.MachineName = Environment.MachineName;
            log.Message = info.Message;
            log.MessageType = ConnectionLogMessage.ConnectionOpened;
            log.ConnectionName = GetConnectionName(connection);
            log.ConnectionTypeName = connection.ConnectionTypeName;
            log.ConnectionID = connection.ID;
            log.ConnectionUserName = Provider.GetConnectionUserName(connection, false);
            log.StartDateTime = info.StartDateTime;
            log.EndDateTime = null;
            log.Comment = info.Comment;
            log.GroupName = GetConnectionGroup(connection);
            log.Prompt = info.Prompt;
            log.SecurityGoup = securityGoup;
            log.SupportClose = info.SupportClose;
            log.CloseMode = null;
            // The open mode enum is stored as its integer value.
            log.OpenMode = (int)info.OpenConnectionMode;
            log.HostName = connection.Host;
            log.IsEmbedded = info.IsEmbedded;

            SetRepositoryID(info, log);
            InsertLog(log);
        }

		#endregion

		#region Properties

		/// <summary>
		/// Log deletion is reported as unsupported, while version history deletion is reported as
		/// supported.
		/// </summary>
		public override bool IsDeleteLogSupported
		{
			get { return false; }
		}

		public override bool IsRemoteProfilerSupported
		{
			get { return true; }
		}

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
		/// The as cast yields null when Parent is another type, and every Client access in this
		/// class would then throw NullReferenceException.
		/// </summary>
		protected RDMSConnectionDataSource DataSource
		{
			get { return Parent as RDMSConnectionDataSource; }
		}

		#endregion
		
		#region Private Methods

        /// <summary>
        /// RepositoryID is only written when the info carries a non-empty value, so an empty one
        /// leaves the entity's default in place.
        /// </summary>
        private static void SetRepositoryID(LogConnectionInfo info, Business.Entities.LogEntryEntity log)
        {
            if (!string.IsNullOrEmpty(info.RepositoryID))
            {
                log.RepositoryID = info.RepositoryID.ToGuid();
            }
        }

        private void InsertLog(Business.Entities.LogEntryEntity log)
        {
            // IsSupported is always true in this class, so entries are sent unless a subclass
            // overrides it; the BaseResultEntity from AddLogEntry is not inspected.
            if (!IsSupported) return;

            BaseResultEntity result = DataSource.Client.AddLogEntry(log);
        }

        private void DeleteHistory(Guid? connectionID, int? historyID, DateTime? date = null)
        {
            // Offline mode makes every history deletion a silent no-op; the nullable arguments are
            // passed to the client unchanged.
            if (OfflineManager.IsOffline)
                return;

            DataSource.Client.DeleteHistory(connectionID, historyID, date);
        }

        private void EntriesDeleteHistory(Guid? connectionID, int? historyID, DateTime? date = null)
        {
            // Same offline rule as DeleteHistory, for the entries-level deletion endpoint.
            if (OfflineManager.IsOffline)
                return;

            DataSource.Client.EntriesDeleteHistory(connectionID, historyID, date);
        }

        private void TruncateHistory(DateTime date)
        {
            // Offline truncation is skipped without notice.
            if (OfflineManager.IsOffline)
                return;

            DataSource.Client.TruncateHistory(date);
        }

        #endregion
    }
}
