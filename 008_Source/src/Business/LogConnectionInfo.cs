namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>An activity-log entry about one entry.</summary>
    public class LogConnectionInfo
    {
        public LogConnectionInfo()
        {
        }

        public LogConnectionInfo(Connection connection, string dataSourceID, string message)
        {
            Connection = connection;
            DataSourceID = dataSourceID;
            Message = message;
        }

        public Connection Connection { get; set; }

        public string DataSourceID { get; set; }

        public string Message { get; set; }

        public string RepositoryID { get; set; }

        public string Comment { get; set; }

        public System.DateTime? EndDateTime { get; set; }

        public string Prompt { get; set; }

        public System.DateTime StartDateTime { get; set; }

        public System.DateTime StartDateTimeUtc { get; set; }

        public System.DateTime? EndDateTimeUtc { get; set; }

        public bool HandleException { get; set; } = true;
    }
}
