namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class UpdateLogEntryEntity
    {
        public string ID { get; set; }

        public System.DateTime EndDateTime { get; set; }

        public string Message { get; set; }
    }
}
