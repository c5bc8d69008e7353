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
    }
}
