using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ILogService : IService
    {
        void EditLogEntryComment(ConnectionLogEntity connectionLog);
        void FlagAsClosed(ConnectionLogEntity connectionLog);
        string GetLogPropertyToString(ConnectionLogEntity row, string dataPropertyName, ConnectionLogGridDateKind dateKind);
        void LogConnectionCheckedIn(Connection connection);
        void LogConnectionCheckedOut(Connection connection, string comment, DateTime? expirationDate);
        void LogConnectionClosed(LogConnectionClosedInfo logConnectionClosedInfo);
        void LogConnectionInformation(Connection connection, string message);
        void LogConnectionOpened(LogConnectionOpenedInfo logConnectionOpenedInfo);
        void LogConnectionShortcutAdded(Connection connection);
        void LogConnectionViewed(Connection connection, string message, string prompt);
        void LogCredentialsSentToPlugin(Connection connection);
        void LogDebug(Exception exception);
        void LogDebug(string message, DebugLevel level = DebugLevel.Informations);
        bool LogError(Exception e);
        void LogError(string error);
        void LogGroupAdded(GroupInfoRow groupInfo);
        void LogGroupDeleted(GroupInfoRow groupInfo);
        void LogGroupEdited(GroupInfoRow groupInfo);
        void LogInfo(string message);
        void LogMacroScriptToolExecution(Connection connection, Connection scriptConnection, bool viaAgent = false);
        void LogMacroScriptToolExecution(LogMacroScriptToolExecutionInfo logMacroScriptToolExecutionInfo);
        void LogRepositoryAdded(RepositoryEntity repository);
        void LogRepositoryDeleted(RepositoryEntity repository);
        void LogRepositoryEdited(RepositoryEntity repository);
        void LogRoleAdded(RoleEntity role);
        void LogRoleDeleted(RoleEntity role);
        void LogRoleEdited(RoleEntity role);
        bool LogSilentError(Exception e);
        void LogSilentError(string error);
        bool LogSilentErrorWithoutErrorHandling(Exception e);
        void LogToFile(string path, string message);
        void LogUserAdded(UserEntity user, string details = null);
        void LogUserDeleted(UserEntity user);
        void LogUserEdited(UserEntity user);
        void LogVPNClosed(LogVPNClosedInfo logVPNClosedInfo);
        void LogVPNOpened(LogVPNOpenedInfo logVpnOpenedInfo);
        void ViewLogClosePrompt(ConnectionLogEntity connectionLog);
        void ViewLogEntry(ConnectionLogEntity connectionLog);
        void ViewLogOpenPrompt(ConnectionLogEntity connectionLog);
        void WriteToFile(string fileName, string text);
    }
}
