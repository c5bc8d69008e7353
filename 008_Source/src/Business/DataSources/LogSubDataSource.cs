using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Business.Connections;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class LogSubDataSource : SubDataSource
    {
        public LogSubDataSource()
        {
        }

        public LogSubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }

        public virtual ConnectionLogEntity[] GetOpenedConnectionInfo(Guid connectionID)
        {
            return new ConnectionLogEntity[0];
        }

        public virtual LoginAttemptEntity[] GetLoginAttempt(Entities.LoginAttemptFilterEntity filter)
        {
            return default(LoginAttemptEntity[]);
        }

        public virtual string[] GetMachineNames()
        {
            return default(string[]);
        }

        public virtual Entities.ConnectionLogEntity[] GetOpenedConnections()
        {
            return default(Entities.ConnectionLogEntity[]);
        }

        public virtual string[] GetRemoteProfilerLogs()
        {
            return default(string[]);
        }

        public virtual LogMessageEntity[] GetServerLogs(LogServerFilter filter)
        {
            return default(LogMessageEntity[]);
        }

        public virtual string[] GetUserNames()
        {
            return default(string[]);
        }

        public virtual void LogConnectionClosed(LogConnectionClosedInfo info)
        {
        }

        public virtual void UpdateLog(ConnectionLogEntity connectionLog)
        {
        }

        protected virtual void InsertLog(LogAdministrationAuditInfo info)
        {
        }

        public virtual void DeleteEntryHistory(DateTime date)
        {
        }

        protected virtual void InsertLog(LogVPNClosedInfo info)
        {
        }

        protected virtual void InsertLog(LogVPNOpenedInfo info)
        {
        }

        public virtual void DeleteHistory()
        {
        }

        protected virtual void InsertLog(LogConnectionInfo info, ConnectionLogMessage connectionLogMessage)
        {
        }

        public virtual void DeleteHistory(Guid connectionID)
        {
        }

        protected virtual void InsertLog(LogMacroScriptToolExecutionInfo info)
        {
        }

        public virtual void DeleteHistory(DateTime date)
        {
        }

        protected virtual void InsertLog(LogConnectionOpenedInfo info)
        {
        }

        public virtual void DeleteHistory(Guid connectionID, int historyID)
        {
        }

        public virtual bool IsDeleteLogSupported => false;

        public virtual bool IsRemoteProfilerSupported => false;

        public virtual bool IsVersionHistoryDeleteSupported => false;

        public virtual bool IsVersionHistorySupported => false;

        public virtual void EntriesDeleteHistory()
        {
        }

        public virtual void EntriesDeleteHistory(Guid connectionID)
        {
        }

        public virtual string[] GetGroupNames()
        {
            return default(string[]);
        }

        public virtual ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            return default(ConnectionHistoryEntity[]);
        }

        public virtual string GetHistoryData(Guid connectionID, int historyID)
        {
            return default(string);
        }

        public virtual ConnectionHistoryEntity[] GetHistoryDeleted()
        {
            return default(ConnectionHistoryEntity[]);
        }

        public virtual ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            return default(ConnectionLogEntity[]);
        }

        protected static ISecurityProvider Provider => Managers.SecurityProviderManager.Provider;

        public virtual bool BackupLogs(DeleteConnectionLogFilter filter, string backupPath)
        {
            return false;
        }

        public void LogConnectionOpened(LogConnectionOpenedInfo info)
        {
            InsertLog(info);
        }

        public void LogAdministrationAudit(LogAdministrationAuditInfo info)
        {
            InsertLog(info);
        }

        public static object GetSecurityGoup(Connection connection)
        {
            return DatabaseConnectionDataSource.ToDBGuid(connection?.SecurityGroup);
        }

        public static string GetConnectionName(Connection connection)
        {
            return connection?.Name;
        }

        public static string GetConnectionGroup(Connection connection)
        {
            return connection?.Group;
        }

        /// <summary>
        /// The user name an entry signs in with, as the log keeps it; with the variables in it expanded when asked.
        /// </summary>
        protected static string ConnectionLogString(Connection connection, bool expandVariables)
        {
            if (connection == null)
            {
                return null;
            }

            var userName = connection[connection.ConnectionType].CredentialConnection.GenericUserName;
            return expandVariables ? Managers.VariableManager.ExpandVariables(userName) : userName;
        }

        public static string GetConnectionUserName(Connection connection)
        {
            return connection?.GenericUserName;
        }
    }
}
