namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class DataSourceSettingHistoryEntity
    {
        public int ID { get; set; }

        public System.DateTime ModifiedDate { get; set; }

        public string ModifiedUserName { get; set; }

        public string ModifiedLoggedUserName { get; set; }

        public string Data { get; set; }

        public bool EventProcessed { get; set; }
    }
}
