using System;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Writes the application's messages, errors and connection events to the local log.
    /// </summary>
    public static class LogManager
    {
        public static string GetLogPropertyToString(ConnectionLogEntity row, string dataPropertyName, ConnectionLogGridDateKind dateKind)
        {
            var property = row == null ? null : row.GetType().GetProperty(dataPropertyName);
            var value = property == null ? null : property.GetValue(row, null);
            return value == null ? string.Empty : value.ToString();
        }

        public static void LogConnectionCheckedIn(Connection connection)
        {
            LogConnection(connection, "Checked in");
        }

        public static void LogConnectionCheckedOut(Connection connection, string comment, DateTime? expirationDate)
        {
            LogConnection(connection, string.Format("Checked out until {0}: {1}", expirationDate, comment));
        }

        public static void LogConnectionClosed(LogConnectionClosedInfo logConnectionClosedInfo, bool viaAgent = false)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "Connection closed");
            ConnectionManager.DataSource?.Log.LogConnectionClosed(logConnectionClosedInfo);
        }

        public static void LogConnectionInformation(Connection connection, string message, bool viaAgent = false)
        {
            LogConnection(connection, message);
        }

        public static void LogConnectionOpened(LogConnectionOpenedInfo logConnectionOpenedInfo, bool viaAgent)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "Connection opened");
            ConnectionManager.DataSource?.Log.LogConnectionOpened(logConnectionOpenedInfo);
        }

        public static void LogConnectionShortcutAdded(Connection connection)
        {
            LogConnection(connection, "Shortcut added");
        }

        public static void LogConnectionViewed(Connection connection, string message, string prompt)
        {
            LogConnection(connection, string.IsNullOrEmpty(prompt) ? message : message + " (" + prompt + ")");
        }

        public static void LogCredentialsSentToPlugin(Connection connection, bool viaAgent)
        {
            LogConnection(connection, "Credentials sent to plugin");
        }

        public static void LogDebug(Exception exception)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, exception.ToString());
        }

        public static void LogDebug(string message, DebugLevel level = DebugLevel.Informations, bool viaAgent = false)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, level + ": " + message);
        }

        public static bool LogError(Exception e)
        {
            LocalLogManager.InsertLog(LocalLogType.Error, e.ToString());
            return true;
        }

        public static void LogError(string error)
        {
            LocalLogManager.InsertLog(LocalLogType.Error, error);
        }

        public static void LogGroupAdded(GroupInfoRow groupInfo)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "Group added");
        }

        public static void LogGroupDeleted(GroupInfoRow groupInfo)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "Group deleted");
        }

        public static void LogGroupEdited(GroupInfoRow groupInfo)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "Group edited");
        }

        public static void LogInfo(string message)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, message);
        }

        public static void LogMacroScriptToolExecution(Connection connection, Connection scriptConnection, bool viaAgent)
        {
            LogConnection(connection, "Macro/script executed: " + (scriptConnection == null ? string.Empty : scriptConnection.Name));
        }

        public static void LogMacroScriptToolExecution(LogMacroScriptToolExecutionInfo logMacroScriptToolExecutionInfo)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "Macro/script executed");
        }

        public static void LogRepositoryAdded(RepositoryEntity repository)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "Repository added: " + repository.Name);
        }

        public static void LogRepositoryDeleted(RepositoryEntity repository)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "Repository deleted: " + repository.Name);
        }

        public static void LogRepositoryEdited(RepositoryEntity repository)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "Repository edited: " + repository.Name);
        }

        public static void LogRoleAdded(RoleEntity role)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "Role added");
        }

        public static void LogRoleDeleted(RoleEntity role)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "Role deleted");
        }

        public static void LogRoleEdited(RoleEntity role)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "Role edited");
        }

        public static bool LogSilentError(Exception e)
        {
            return LogSilentErrorWithoutErrorHandling(e);
        }

        public static void LogSilentError(string error)
        {
            LocalLogManager.InsertLog(LocalLogType.Error, error);
        }

        public static bool LogSilentErrorWithoutErrorHandling(Exception e)
        {
            LocalLogManager.InsertLog(LocalLogType.Error, e.ToString());
            return false;
        }

        public static void LogToFile(string path, string message)
        {
            File.AppendAllText(path, string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}{2}", DateTime.Now, message, Environment.NewLine));
        }

        public static void LogUserAdded(UserEntity user, string details)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "User added " + details);
        }

        public static void LogUserDeleted(UserEntity user)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "User deleted");
        }

        public static void LogUserEdited(UserEntity user)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "User edited");
        }

        public static void LogVPNClosed(LogVPNClosedInfo logVPNClosedInfo)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "VPN closed");
        }

        public static void LogVPNOpened(LogVPNOpenedInfo logVpnOpenedInfo)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, "VPN opened");
        }

        public static void LogVPNOpened(Connection connection)
        {
            LogVPNOpened(new LogVPNOpenedInfo { Connection = connection, StartDateTime = DateTime.Now, StartDateTimeUtc = DateTime.UtcNow });
        }

        public static void LogVPNClosed(Connection owner, Connection connection)
        {
            LogVPNClosed(new LogVPNClosedInfo { Connection = connection ?? owner, EndDateTime = DateTime.Now, EndDateTimeUtc = DateTime.UtcNow });
        }

        public static void WriteToFile(string fileName, string text)
        {
            File.WriteAllText(fileName, text);
        }

        public delegate void LogMessageDelegate(string message);

        private static void LogConnection(Connection connection, string message)
        {
            LocalLogManager.InsertLog(LocalLogType.Information,
                string.Format("{0} ({1}): {2}", connection == null ? string.Empty : connection.Name,
                    connection == null ? Guid.Empty : connection.ID, message));
        }

        public static void LogConnectionAdded(Connection connection)
        {
            LogConnection(connection, "Added");
        }

        public static void LogConnectionEdited(Connection connection)
        {
            LogConnection(connection, "Edited");
        }

        public static void LogConnectionPasswordChanged(Connection connection)
        {
            LogConnection(connection, "Password changed");
        }

        public static void LogConnectionDeleted(Connection connection)
        {
            LogConnection(connection, "Deleted");
        }

        public static void LogConnectionShortcutDeleted(Connection connection)
        {
            LogConnection(connection, "Shortcut deleted");
        }

        public static void LogConnectionClosedManual(Guid connectionID)
        {
            LocalLogManager.InsertLog(LocalLogType.Information, string.Format("Connection {0} closed by the user", connectionID));
        }

        public static void LogBlock(string message)
        {
            LogDebug(message);
        }

        public static void LogInfo(params string[] messages)
        {
            LogInfo(string.Concat(messages));
        }

        public static void LogConnectionExported(Connection connection, LogConnectionExportedFormat format = LogConnectionExportedFormat.RDM)
        {
            LogConnection(connection, "Exported (" + format + ")");
        }
    }
}
