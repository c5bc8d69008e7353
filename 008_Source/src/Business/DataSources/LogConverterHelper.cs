using System;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Turns the activity logs a data source answers (a data table or log records) into log entities.
    /// </summary>
    public static class LogConverterHelper
    {
        public static ConnectionLogEntity[] ToConnectionLogEntities(DataTable table)
        {
            if (table == null)
            {
                return new ConnectionLogEntity[0];
            }

            return table.Rows.Cast<DataRow>().Select(row => new ConnectionLogEntity
            {
                ConnectionID = Guid.TryParse(Read(row, "ConnectionID"), out var id) ? id : (Guid?)null,
                Username = Read(row, "UserName"),
                LoggedUserName = Read(row, "LoggedUserName"),
                ConnectionUsername = Read(row, "ConnectionUserName"),
                MachineName = Read(row, "MachineName"),
                StartDateTime = DateTime.TryParse(Read(row, "StartDateTime"), out var start) ? start : (DateTime?)null,
                Prompt = Read(row, "Prompt")
            }).ToArray();
        }

        public static ConnectionLogEntity[] ToConnectionLogEntities(LogEntryEntity[] entries)
        {
            return (entries ?? new LogEntryEntity[0]).Select(entry => new ConnectionLogEntity
            {
                ConnectionID = entry.ConnectionID,
                Username = entry.UserName,
                LoggedUserName = entry.UserName,
                ConnectionUsername = entry.ConnectionUserName,
                MachineName = entry.MachineName,
                StartDateTime = entry.StartDateTime,
                Prompt = entry.Prompt
            }).ToArray();
        }

        private static string Read(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? Convert.ToString(row[column]) : null;
        }
    }
}
