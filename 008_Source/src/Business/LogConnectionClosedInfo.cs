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
    }
}
