/*
 * Records and reads connection logs and version history for a remote data source by forwarding
 * each request to the Client of the parent RDMOConnectionDataSource. Each InsertLog overload turns
 * one kind of event info into an RDMOLogEntry and hands it to the private InsertLog, which checks
 * IsSupported before calling AddLogEntry. Most reads, deletes and inserts return early while
 * OfflineManager.IsOffline is set. The group, machine and user name lookups and
 * GetOpenedConnections do not check that flag. DataSourceAllowConnectionLogs must be set at
 * runtime, because every insert and UpdateLog depends on it.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils.Android;
using System;
using System.Data;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMOLogSubDataSource : DatabaseLogSubDataSource
    {
        /// <summary>
        /// Excluded from XML serialization, so the value is not restored with the rest of this
        /// object and must be assigned after loading; IsSupported returns exactly this flag.
        /// </summary>
        [XmlIgnore]
        public bool DataSourceAllowConnectionLogs { get; set; }

        /// <summary>
        /// Tells callers that log deletion is not offered, while the history delete methods below
        /// still forward to the client.
        /// </summary>
        public override bool IsDeleteLogSupported
        {
            get { return false; }
        }

        public RDMOLogSubDataSource()
        {

        }

        /// <summary>
        /// Goes to TruncateHistory, not to the private DeleteHistory, so only the date reaches
        /// Client.TruncateHistory; nothing happens while offline.
        /// </summary>
        public override void DeleteEntryHistory(DateTime date)
        {
            TruncateHistory(date);
        }

        public override void DeleteHistory()
        {
            // Each public DeleteHistory overload funnels into the private three-argument version
            // and passes null for any criterion it does not supply; for example, DeleteHistory(id,
            // 5) sends (id, 5, null).
            DeleteHistory(null, null, null);
        }

        public override void DeleteHistory(Guid connectionID)
        {
            DeleteHistory(connectionID, null, null);
        }

        public override void DeleteHistory(DateTime date)
        {
            DeleteHistory(null, null, date);
        }

        public override void DeleteHistory(Guid connectionID, int historyID)
        {
            DeleteHistory(connectionID, historyID, null);
        }

        protected override void InsertLog(LogVPNClosedInfo info)
        {
            // Unlike the other overloads, this one checks IsSupported before building the entry;
            // the private InsertLog checks it again. info.Connection must be non-null, because its
            // members are read directly.
            if (OfflineManager.IsOffline || info == null || !IsSupported)
                return;

            var connection = info.Connection;
            // The as-cast gives null whenever GetSecurityGoup returns something other than a
            // string, so SecurityGoup is then stored as null.
            string securityGroup = LogSubDataSource.GetSecurityGoup(connection) as string;

            // Only StartDateTime is recorded; the end time, prompt, close, open-mode and embedding
            // fields stay null for VPN events.
            RDMOLogEntry entry = new RDMOLogEntry
            {
                ID = Guid.NewGuid(),
                UserName = SecurityManager.CurrentWindowsUserName,
                MachineName = EnvironmentUtils.MachineName,
                Message = info.Message,
                MessageType = ConnectionLogMessage.VPNClosed,
                ConnectionName = LogSubDataSource.GetConnectionName(connection),
                ConnectionTypeName = connection.ConnectionTypeName,
                ConnectionID = connection.ID,
                Comment = info.Comment,
                StartDateTime = info.StartDateTime,
                EndDateTime = null,
                GroupName = LogSubDataSource.GetConnectionGroup(connection),
                Prompt = null,
                SecurityGoup = securityGroup,
                SupportClose = null,
                CloseMode = null,
                OpenMode = null,
                HostName = connection.Host,
                IsEmbedded = null,
            };
            this.InsertLog(entry);
        }

        protected override void InsertLog(LogVPNOpenedInfo info)
        {
            // Has no IsSupported check of its own and relies on the one in the private InsertLog.
            if (OfflineManager.IsOffline || info == null)
                return;

            var connection = info.Connection;
            string securityGoup = LogSubDataSource.GetSecurityGoup(connection) as string;

            RDMOLogEntry entry = new RDMOLogEntry
            {
                ID = Guid.NewGuid(),
                UserName = SecurityManager.CurrentWindowsUserName,
                MachineName = EnvironmentUtils.MachineName,
                Message = info.Message,
                MessageType = ConnectionLogMessage.VPNOpened,
                ConnectionName = LogSubDataSource.GetConnectionName(connection),
                ConnectionTypeName = connection.ConnectionTypeName,
                ConnectionID = connection.ID,

                Comment = info.Comment,
                StartDateTime = info.StartDateTime,
                EndDateTime = null,
                GroupName = LogSubDataSource.GetConnectionGroup(connection),
                Prompt = null,
                SecurityGoup = securityGoup,
                SupportClose = null,
                CloseMode = null,
                OpenMode = null,
                HostName = connection.Host,
                IsEmbedded = null,
            };
            this.InsertLog(entry);
        }


        protected override void InsertLog(LogAdministrationAuditInfo info)
        {
            // An audit entry is not tied to a connection, so the connection fields are set to
            // empty strings and Guid.Empty, and MessageType is taken from info.LogMessage instead
            // of a fixed value.
            if (OfflineManager.IsOffline || info == null)
                return;

            RDMOLogEntry entry = new RDMOLogEntry
            {
                ID = Guid.NewGuid(),
                UserName = SecurityManager.CurrentWindowsUserName,
                MachineName = EnvironmentUtils.MachineName,
                Message = info.Message,
                MessageType = info.LogMessage,
                ConnectionName = string.Empty,
                ConnectionTypeName = string.Empty,
                ConnectionID = Guid.Empty,

                Comment = info.Comment,
                StartDateTime = info.StartDateTime,
                EndDateTime = null,
                GroupName = string.Empty,
                Prompt = null,
                SecurityGoup = string.Empty,

                SupportClose = null,
                CloseMode = null,
                OpenMode = null,
                HostName = string.Empty,
                IsEmbedded = null,
            };

            this.InsertLog(entry);
        }

        protected override void InsertLog(LogConnectionInfo info, ConnectionLogMessage connectionLogMessage)
        {
            // Only the offline state is checked here, so info must not be null when it reaches the
            // read of info.Connection.
            if (OfflineManager.IsOffline)
                return;

            var connection = info.Connection;
            string securityGoup = LogSubDataSource.GetSecurityGoup(connection) as string;

            // Unlike the other connection overloads, this one copies EndDateTime from info, and it
            // takes MessageType from the caller's argument.
            RDMOLogEntry entry = new RDMOLogEntry
            {
                ID = Guid.NewGuid(),
                UserName = SecurityManager.CurrentWindowsUserName,
                MachineName = EnvironmentUtils.MachineName,
                Message = info.Message,
                MessageType = connectionLogMessage,
                ConnectionName = LogSubDataSource.GetConnectionName(connection),
                ConnectionTypeName = connection.ConnectionTypeName,
                ConnectionID = connection.ID,
                Comment = info.Comment,
                StartDateTime = info.StartDateTime,
                EndDateTime = info.EndDateTime,
                GroupName = LogSubDataSource.GetConnectionGroup(connection),
                Prompt = null,
                SecurityGoup = securityGoup,

                SupportClose = false,
                CloseMode = null,
                OpenMode = null,
                HostName = connection.Host,
                IsEmbedded = null,
            };

            this.InsertLog(entry);
        }

        protected override void InsertLog(LogMacroScriptToolExecutionInfo info)
        {
            // Script and tool executions are logged with SupportClose set to false and no end
            // time.
            if (OfflineManager.IsOffline || info == null)
                return;

            var connection = info.Connection;
            string securityGoup = LogSubDataSource.GetSecurityGoup(connection) as string;

            RDMOLogEntry entry = new RDMOLogEntry
            {
                ID = Guid.NewGuid(),
                UserName = SecurityManager.CurrentWindowsUserName,
                MachineName = EnvironmentUtils.MachineName,
                Message = info.Message,
                MessageType = ConnectionLogMessage.ScriptToolExecution,
                ConnectionName = LogSubDataSource.GetConnectionName(connection),
                ConnectionTypeName = connection.ConnectionTypeName,
                ConnectionID = connection.ID,
                StartDateTime = info.StartDateTime,
                EndDateTime = null,
                GroupName = LogSubDataSource.GetConnectionGroup(connection),
                Comment = info.Comment,
                Prompt = null,
                SecurityGoup = securityGoup,

                SupportClose = false,
                CloseMode = null,
                OpenMode = null,
                HostName = connection.Host,
                IsEmbedded = null,
            };
            this.InsertLog(entry);
        }

        protected override void InsertLog(LogConnectionOpenedInfo info)
        {
            if (OfflineManager.IsOffline || info == null)
                return;

            var connection = info.Connection;
            string securityGoup = LogSubDataSource.GetSecurityGoup(connection) as string;

            RDMOLogEntry entry = new RDMOLogEntry
            {
                ID = info.ResultID == null ? Guid.NewGuid() : info.ResultID.Value,
                UserName = SecurityManager.CurrentWindowsUserName,
                MachineName = EnvironmentUtils.MachineName,
                Message = info.Message,
                MessageType = ConnectionLogMessage.Opened,
                ConnectionName = LogSubDataSource.GetConnectionName(connection),
                ConnectionTypeName = connection.ConnectionTypeName,
                ConnectionID = connection.ID,
                StartDateTime = info.StartDateTime,
                EndDateTime = null,
                GroupName = LogSubDataSource.GetConnectionGroup(connection),
                Prompt = info.Prompt,
                SecurityGoup = securityGoup,

                SupportClose = info.SupportClose,
                CloseMode = null,
                OpenMode = (int)info.OpenConnectionMode,
                HostName = connection.Host,
                IsEmbedded = info.IsEmbedded,
            };
            this.InsertLog(entry);
        }

        /// <summary>
        /// Every InsertLog overload ends here, so IsSupported is the single gate for writes. The
        /// offline check is left to the callers, and the result of AddLogEntry is not used.
        /// </summary>
        private void InsertLog(RDMOLogEntry entry)
        {
            if (!IsSupported)
                return;
            var r = this.DataSource.Client.AddLogEntry(entry);
        }

        protected RDMOConnectionDataSource DataSource
        {
            get
            {
                // The as-cast yields null when Parent is not an RDMOConnectionDataSource, and any
                // Client call made through it would then fail.
                return Parent as RDMOConnectionDataSource;
            }
        }

        public override bool IsSupported
        {
            get
            {
                // When this is false, inserts and UpdateLog do nothing, but reads and deletes
                // still go to the client.
                return this.DataSourceAllowConnectionLogs;
            }
        }

        public override bool IsVersionHistoryDeleteSupported
        {
            get { return true; }
        }

        public override bool IsVersionHistorySupported
        {
            get { return true; }
        }

        public override string[] GetGroupNames()
        {
            // There is no offline check here, so the client is called even while offline; the same
            // holds for GetMachineNames, GetUserNames and GetOpenedConnections.
            return this.DataSource.Client.GetGroupNames();
        }

        public override ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            // While offline this returns null rather than an empty array, so callers must handle
            // null.
            if (OfflineManager.IsOffline)
                return null;

            return this.DataSource.Client.GetHistory(connectionID);
        }

        public override string GetHistoryData(Guid connectionID, int historyID)
        {
            if (OfflineManager.IsOffline)
                return null;

            var dataString = this.DataSource.Client.GetHistoryData(connectionID, historyID);
            // A null or empty payload returns null without decrypting; anything else is decrypted
            // with the parent data source and the connection ID.
            if (string.IsNullOrEmpty(dataString))
                return null;

            return SecurityProviderManager.Provider.Decrypt((IConnectionDataSource)this.Parent, connectionID, dataString);
        }

        public override ConnectionHistoryEntity[] GetHistoryDeleted()
        {
            if (OfflineManager.IsOffline)
                return null;

            return this.DataSource.Client.GetHistoryDeleted();
        }

        public override ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            // While offline this returns an empty array, whereas the history getters return null.
            if (OfflineManager.IsOffline)
                return new ConnectionLogEntity[] { };

            // Copies each criterion from filter onto the client's filter type, so filter itself
            // must not be null.
            RDMOLogFilter f = new RDMOLogFilter
            {
                ConnectionId = filter.ConnectionID,
                StartDate = filter.StartDate,
                EndDate = filter.EndDate,
                StartDateUTC = filter.StartDateUTC,
                EndDateUTC = filter.EndDateUTC,
                LoggedUserName = filter.LoggedUserName,
                MachineName = filter.MachineName,
                ConnectionName = filter.ConnectionName,
                UserName = filter.UserName,
                GroupName = filter.GroupName,
                Message = filter.Message,
                Comment = filter.Comment,
                Prompt = filter.Prompt,
            };

            // The client returns the matching entries as XML text in Data. That text is loaded
            // into a DataTable, and the returned read mode is not used. If results or Data is null
            // or empty, the converter receives an empty table.
            RDMOLogEntries results = this.DataSource.Client.GetLogEntries(f);
            DataTable dt = new DataTable();
            if (results != null)
            {
                if (!String.IsNullOrEmpty(results.Data))
                {
                    var readReturned = dt.ReadXml(new System.IO.StringReader(results.Data));
                }
            }

            return LogConverterHelper.ToConnectionLogEntities(dt);
        }

        public override string[] GetMachineNames()
        {
            return this.DataSource.Client.GetMachineNames();
        }

        public override ConnectionLogEntity[] GetOpenedConnectionInfo(Guid connectionID)
        {
            if (OfflineManager.IsOffline)
                return new ConnectionLogEntity[] { };

            // The client result goes through the same LogConverterHelper conversion used by
            // GetLog.
            return LogConverterHelper.ToConnectionLogEntities(this.DataSource.Client.GetOpenedConnectionInfo(connectionID));
        }

        public override ConnectionLogEntity[] GetOpenedConnections()
        {
            return LogConverterHelper.ToConnectionLogEntities(this.DataSource.Client.GetOpenedConnections());
        }

        public override string[] GetUserNames()
        {
            return this.DataSource.Client.GetUserNames();
        }

        public override void LogConnectionClosed(LogConnectionClosedInfo info)
        {
            // A closed connection updates the existing entry instead of inserting a new one.
            if (OfflineManager.IsOffline || info == null)
                return;

            DateTime? endTime = info.EndDateTime;
            // A missing end time defaults to the local DateTime.Now, not to UTC.
            if (endTime == null)
                endTime = DateTime.Now;
            // The Guid constructor turns info.ResultID into the key of the entry to close, and the
            // close prompt is stored on it.
            var r = this.DataSource.Client.UpdateLogEntry4(new Guid(info.ResultID), endTime.Value, info.ClosePrompt);
        }

        public override void UpdateLog(ConnectionLogEntity connectionLog)
        {
            // Gated by IsSupported, with no offline check.
            if (!IsSupported || connectionLog == null)
                return;

            // The entity is converted twice, first to RDMOLogEntry and then with ToLogEntryEntity,
            // before it is passed to UpdateLogEntry3; the result is not used.
            RDMOLogEntry entry = RDMOBusinessHelper.ToRDMOLogEntry(connectionLog);
            var r = this.DataSource.Client.UpdateLogEntry3(entry.ToLogEntryEntity());
        }

        /// <summary>
        /// A null argument means that criterion is not given. While offline, nothing is sent.
        /// </summary>
        private void DeleteHistory(Guid? connectionID, int? historyID, DateTime? date)
        {
            if (OfflineManager.IsOffline)
                return;

            this.DataSource.Client.DeleteHistory(connectionID, historyID, date);
        }

        /// <summary>
        /// Sends only a date to the client, with no connection or history ID.
        /// </summary>
        private void TruncateHistory(DateTime date)
        {
            if (OfflineManager.IsOffline)
                return;

            this.DataSource.Client.TruncateHistory(date);
        }
    }
}
