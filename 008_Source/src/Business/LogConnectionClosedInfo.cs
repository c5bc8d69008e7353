namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogConnectionClosedInfo : LogConnectionInfo
    {
        public LogConnectionClosedInfo()
        {
        }

        public LogConnectionClosedInfo(string resultID, string dataSourceID, string repositoryID, Connection connection, string closePrompt, double? activeTime)
            : base(connection, dataSourceID, null)
        {
            ResultID = resultID;
            RepositoryID = repositoryID;
            ClosePrompt = closePrompt;
            ActiveTime = activeTime ?? 0;
            EndDateTime = System.DateTime.Now;
        }

        public string ClosePrompt { get; set; }

        public string ResultID { get; set; }

        public Entities.UpdateLogEntryEntity ToEntity()
        {
            return new Entities.UpdateLogEntryEntity { ID = ResultID, EndDateTime = EndDateTime ?? System.DateTime.Now, Message = ClosePrompt };
        }

        public LogConnectionClosedMode CloseMode { get; set; }

        public double ActiveTime { get; set; }

        public bool HandleException { get; set; } = true;
    }
}
