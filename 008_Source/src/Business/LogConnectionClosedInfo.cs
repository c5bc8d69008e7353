namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogConnectionClosedInfo
    {
        public System.DateTime? EndDateTime { get; set; }

        public string ClosePrompt { get; set; }

        public string ResultID { get; set; }

        public Entities.UpdateLogEntryEntity ToEntity()
        {
            return new Entities.UpdateLogEntryEntity { ID = ResultID, EndDateTime = EndDateTime ?? System.DateTime.Now, Message = ClosePrompt };
        }

        public LogConnectionClosedMode CloseMode { get; set; }

        public System.DateTime StartDateTime { get; set; }

        public System.DateTime? EndDateTimeUtc { get; set; }

        public double ActiveTime { get; set; }

        public bool HandleException { get; set; } = true;

        public LogConnectionClosedInfo()
        {
        }

        public LogConnectionClosedInfo(string resultID, string dataSourceID, string repositoryID, Connection connection, string closePrompt, double activeTime)
        {
            ResultID = resultID;
            DataSourceID = dataSourceID;
            RepositoryID = repositoryID;
            Connection = connection;
            ClosePrompt = closePrompt;
            ActiveTime = activeTime;
            EndDateTime = System.DateTime.Now;
        }

        public string DataSourceID { get; set; }

        public string RepositoryID { get; set; }

        public Connection Connection { get; set; }
    }
}
