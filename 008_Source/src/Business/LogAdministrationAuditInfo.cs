namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>An administration audit entry (a user, role, group or repository added, edited or deleted).</summary>
    public class LogAdministrationAuditInfo
    {
        public LogAdministrationAuditInfo()
        {
        }

        /// <summary>
        /// An entry of the data source <paramref name="dataSourceID"/> about the user, role, group or repository
        /// <paramref name="name"/>, starting now.
        /// </summary>
        public LogAdministrationAuditInfo(string dataSourceID, ConnectionLogMessage logMessage, string name, string comment = null)
        {
            DataSourceID = dataSourceID;
            LogMessage = logMessage;
            Name = name;
            Message = name;
            Comment = comment;
            StartDateTimeUtc = System.DateTime.UtcNow;
            StartDateTime = StartDateTimeUtc.ToLocalTime();
        }

        public string Message { get; set; }

        public ConnectionLogMessage LogMessage { get; set; }

        public string Comment { get; set; }

        public System.DateTime StartDateTime { get; set; }

        public bool HandleException { get; set; } = true;

        public string Name { get; set; }

        public System.DateTime StartDateTimeUtc { get; set; }

        public string DataSourceID { get; set; }
    }
}
