using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An activity-log entry made while offline, kept in an encrypted file until it is logged online.
    /// </summary>
    public class OfflineData
    {
        public OfflineData()
        {
        }

        public OfflineData(LogConnectionInfoType logType)
        {
            LogType = logType;
        }

        public LogConnectionInfoType LogType { get; set; }

        public Connection Connection { get; set; }

        public string ConnectionID { get; set; }

        public string DataSourceID { get; set; }

        public string RepositoryID { get; set; }

        public string Message { get; set; }

        public string Comment { get; set; }

        public string Prompt { get; set; }

        public string ClosePrompt { get; set; }

        public string ResultID { get; set; }

        public Guid ResultIDAsGuid => string.IsNullOrEmpty(ResultID) ? Guid.Empty : new Guid(ResultID);

        public double? ActiveTime { get; set; }

        public LogConnectionClosedMode CloseMode { get; set; }

        public OpenConnectionMode OpenConnectionMode { get; set; }

        public bool IsEmbedded { get; set; }

        public bool SupportClose { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime StartDateTimeUtc { get; set; }

        public DateTime? EndDateTime { get; set; }

        public DateTime? EndDateTimeUtc { get; set; }
    }
}
