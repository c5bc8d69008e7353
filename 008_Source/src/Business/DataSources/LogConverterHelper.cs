using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>The team server's activity-log records in the app's form and back.</summary>
    public static class LogConverterHelper
    {
        public static ConnectionLogEntity[] ToConnectionLogEntities(LogEntryEntity[] entries)
        {
            if (entries == null)
            {
                return new ConnectionLogEntity[0];
            }

            return entries.Select(e => new ConnectionLogEntity
            {
                ConnectionID = e.ConnectionID,
                Username = e.UserName,
                LoggedUserName = e.UserName,
                ConnectionUsername = e.ConnectionUserName,
                MachineName = e.MachineName,
                StartDateTime = e.StartDateTime,
                Prompt = e.Prompt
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
