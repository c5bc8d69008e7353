/*
 * Gives callers ILogService methods for logging connection, group, repository, role, user, VPN and
 * macro activity, and for viewing or editing log entries. Logging and file writes go to the static
 * LogManager. Edit, flag-as-closed and view prompts go to LogActions. The service holds no state.
 * Several methods fix a trailing boolean the manager takes, so callers cannot choose it. The error
 * methods return the manager's bool unchanged.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class LogService : ILogService
    {
        public LogService()
        {
        }

        public string ServiceName { get { return TR.LogService; } }

        public void EditLogEntryComment(ConnectionLogEntity connectionLog)
        {
            LogActions.EditLogEntryComment(connectionLog);
        }

        public void FlagAsClosed(ConnectionLogEntity connectionLog)
        {
            LogActions.FlagAsClosed(connectionLog);
        }

        public string GetLogPropertyToString(ConnectionLogEntity row, string dataPropertyName, ConnectionLogGridDateKind dateKind)
        {
            return LogManager.GetLogPropertyToString(row, dataPropertyName, dateKind);
        }

        public void LogConnectionCheckedIn(Connection connection)
        {
            LogManager.LogConnectionCheckedIn(connection);
        }

        /// <summary>
        /// expirationDate is nullable and is passed on unchanged together with the comment.
        /// </summary>
        public void LogConnectionCheckedOut(Connection connection, string comment, DateTime? expirationDate)
        {
            LogManager.LogConnectionCheckedOut(connection, comment, expirationDate);
        }

        /// <summary>
        /// The manager's second argument is fixed to false here, as it is for LogConnectionOpened.
        /// </summary>
        public void LogConnectionClosed(LogConnectionClosedInfo logConnectionClosedInfo)
        {
            LogManager.LogConnectionClosed(logConnectionClosedInfo, false);
        }

        public void LogConnectionInformation(Connection connection, string message)
        {
            // Unlike the opened and closed logs, this fixes the manager's trailing flag to true.
            LogManager.LogConnectionInformation(connection, message, true);
        }

        public void LogConnectionOpened(LogConnectionOpenedInfo logConnectionOpenedInfo)
        {
            LogManager.LogConnectionOpened(logConnectionOpenedInfo, false);
        }

        public void LogConnectionShortcutAdded(Connection connection)
        {
            LogManager.LogConnectionShortcutAdded(connection);
        }

        public void LogConnectionViewed(Connection connection, string message, string prompt)
        {
            LogManager.LogConnectionViewed(connection, message, prompt);
        }

        public void LogCredentialsSentToPlugin(Connection connection)
        {
            // Fixes the trailing flag to true, the same value LogConnectionInformation uses.
            LogManager.LogCredentialsSentToPlugin(connection, true);
        }

        /// <summary>
        /// The Exception overload forwards only the exception. The string overload below adds a
        /// level that defaults to DebugLevel.Informations and a fixed false flag.
        /// </summary>
        public void LogDebug(Exception exception)
        {
            LogManager.LogDebug(exception);
        }

        public void LogDebug(string message, DebugLevel level = DebugLevel.Informations)
        {
            LogManager.LogDebug(message, level, false);
        }

        /// <summary>
        /// The Exception overload returns the manager's bool, while the string overload returns
        /// nothing.
        /// </summary>
        public bool LogError(Exception e)
        {
            return LogManager.LogError(e);
        }

        public void LogError(string error)
        {
            LogManager.LogError(error);
        }

        /// <summary>
        /// Group, repository, role and user logging each have added, deleted and edited methods
        /// that forward the entity unchanged. LogUserAdded also forwards details.
        /// </summary>
        public void LogGroupAdded(GroupInfoRow groupInfo)
        {
            LogManager.LogGroupAdded(groupInfo);
        }

        public void LogGroupDeleted(GroupInfoRow groupInfo)
        {
            LogManager.LogGroupDeleted(groupInfo);
        }

        public void LogGroupEdited(GroupInfoRow groupInfo)
        {
            LogManager.LogGroupEdited(groupInfo);
        }

        public void LogInfo(string message)
        {
            LogManager.LogInfo(message);
        }

        /// <summary>
        /// This overload takes both connections and a viaAgent flag that defaults to false. The
        /// other overload takes a prepared LogMacroScriptToolExecutionInfo, and each one goes to
        /// its matching manager overload.
        /// </summary>
        public void LogMacroScriptToolExecution(Connection connection, Connection scriptConnection, bool viaAgent = false)
        {
            LogManager.LogMacroScriptToolExecution(connection, scriptConnection, viaAgent);
        }

        public void LogMacroScriptToolExecution(LogMacroScriptToolExecutionInfo logMacroScriptToolExecutionInfo)
        {
            LogManager.LogMacroScriptToolExecution(logMacroScriptToolExecutionInfo);
        }

        public void LogRepositoryAdded(RepositoryEntity repository)
        {
            LogManager.LogRepositoryAdded(repository);
        }

        public void LogRepositoryDeleted(RepositoryEntity repository)
        {
            LogManager.LogRepositoryDeleted(repository);
        }

        public void LogRepositoryEdited(RepositoryEntity repository)
        {
            LogManager.LogRepositoryEdited(repository);
        }

        public void LogRoleAdded(RoleEntity role)
        {
            LogManager.LogRoleAdded(role);
        }

        public void LogRoleDeleted(RoleEntity role)
        {
            LogManager.LogRoleDeleted(role);
        }

        public void LogRoleEdited(RoleEntity role)
        {
            LogManager.LogRoleEdited(role);
        }

        /// <summary>
        /// The silent error overloads mirror LogError: the Exception form returns the manager's
        /// bool and the string form returns nothing.
        /// </summary>
        public bool LogSilentError(Exception e)
        {
            return LogManager.LogSilentError(e);
        }

        public void LogSilentError(string error)
        {
            LogManager.LogSilentError(error);
        }

        public bool LogSilentErrorWithoutErrorHandling(Exception e)
        {
            return LogManager.LogSilentErrorWithoutErrorHandling(e);
        }

        /// <summary>
        /// LogToFile and WriteToFile both take a path and text, but they call separate manager
        /// methods.
        /// </summary>
        public void LogToFile(string path, string message)
        {
            LogManager.LogToFile(path, message);
        }

        /// <summary>
        /// details defaults to null and is passed on as given.
        /// </summary>
        public void LogUserAdded(UserEntity user, string details = null)
        {
            LogManager.LogUserAdded(user, details);
        }

        public void LogUserDeleted(UserEntity user)
        {
            LogManager.LogUserDeleted(user);
        }

        public void LogUserEdited(UserEntity user)
        {
            LogManager.LogUserEdited(user);
        }

        /// <summary>
        /// VPN open and close take prepared info objects, like the connection opened and closed
        /// logs, but pass no extra flag.
        /// </summary>
        public void LogVPNClosed(LogVPNClosedInfo logVPNClosedInfo)
        {
            LogManager.LogVPNClosed(logVPNClosedInfo);
        }

        public void LogVPNOpened(LogVPNOpenedInfo logVpnOpenedInfo)
        {
            LogManager.LogVPNOpened(logVpnOpenedInfo);
        }

        public void ViewLogClosePrompt(ConnectionLogEntity connectionLog)
        {
            LogActions.ViewLogClosePrompt(connectionLog);
        }

        public void ViewLogEntry(ConnectionLogEntity connectionLog)
        {
            LogActions.ViewLogEntry(connectionLog);
        }

        public void ViewLogOpenPrompt(ConnectionLogEntity connectionLog)
        {
            LogActions.ViewLogOpenPrompt(connectionLog);
        }

        public void WriteToFile(string fileName, string text)
        {
            LogManager.WriteToFile(fileName, text);
        }
    }
}
