using System;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Turns the rows of a data source's log tables, or the log records it answers, into log entities.
    /// </summary>
    public static class LogConverterHelper
    {
        public static ConnectionHistoryEntity[] ToConnectionHistoryEntities(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(row => new ConnectionHistoryEntity
            {
                ID = DataRowHelper.GetIntField(row, "ID"),
                ConnectionID = DataRowHelper.GetGuidField(row, "ConnectionID"),
                ModifiedDate = DataRowHelper.GetDateTimeField(row, "DateCopy")
            }).ToArray();
        }

        public static ConnectionLogEntity[] ToConnectionLogEntities(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(row => new ConnectionLogEntity
            {
                ID = DataRowHelper.GetGuidField(row, "ID"),
                ConnectionID = DataRowHelper.GetNullableGuidField(row, "ConnectionID"),
                ConnectionName = DataRowHelper.GetStringField(row, "ConnectionName"),
                GroupName = DataRowHelper.GetStringField(row, "GroupName"),
                Message = DataRowHelper.GetStringField(row, "Message"),
                Username = DataRowHelper.GetStringField(row, "Username"),
                LoggedUserName = DataRowHelper.GetStringField(row, "LoggedUserName"),
                ConnectionUsername = DataRowHelper.GetStringField(row, "ConnectionUserName"),
                MachineName = DataRowHelper.GetStringField(row, "MachineName"),
                StartDateTime = row.Table.Columns.Contains("StartDateTime") && !row.IsNull("StartDateTime") ? DataRowHelper.GetDateTimeField(row, "StartDateTime") : (System.DateTime?)null,
                EndDateTime = row.Table.Columns.Contains("EndDateTime") && !row.IsNull("EndDateTime") ? DataRowHelper.GetDateTimeField(row, "EndDateTime") : (System.DateTime?)null,
                Comment = DataRowHelper.GetStringField(row, "Comment"),
                Prompt = DataRowHelper.GetStringField(row, "Prompt"),
                ClosePrompt = DataRowHelper.GetStringField(row, "ClosePrompt")
            }).ToArray();
        }

        public static ConnectionLogEntity[] ToConnectionLogEntities(LogEntryEntity[] entries)
        {
            return (entries ?? new LogEntryEntity[0]).Select(entry => new ConnectionLogEntity
            {
                ID = entry.ID,
                ConnectionID = entry.ConnectionID,
                ConnectionName = entry.ConnectionName,
                GroupName = entry.GroupName,
                Message = entry.Message,
                Username = entry.UserName,
                LoggedUserName = entry.UserName,
                ConnectionUsername = entry.ConnectionUserName,
                MachineName = entry.MachineName,
                StartDateTime = entry.StartDateTime,
                EndDateTime = entry.EndDateTime,
                Comment = entry.Comment,
                Prompt = entry.Prompt
            }).ToArray();
        }

        public static LogMessageEntity[] ToLogMessageEntities(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(row => new LogMessageEntity
            {
                Category = DataRowHelper.GetIntField(row, "Category"),
                MessageType = DataRowHelper.GetIntField(row, "MessageType"),
                UserName = DataRowHelper.GetStringField(row, "UserName"),
                Text = DataRowHelper.GetStringField(row, "Text"),
                DateTime = DataRowHelper.GetDateTimeField(row, "Log_DateTime")
            }).ToArray();
        }

        public static LogEntryEntity ToLogEntryEntity(ConnectionLogEntity log)
        {
            return new LogEntryEntity
            {
                ConnectionID = log.ConnectionID ?? Guid.Empty,
                UserName = log.LoggedUserName ?? log.Username,
                ConnectionUserName = log.ConnectionUsername,
                MachineName = log.MachineName,
                StartDateTime = log.StartDateTime ?? DateTime.Now,
                Prompt = log.Prompt
            };
        }

    }
}
