namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class SubscriptionEntity
    {
        public System.Guid ID { get; set; }

        public SaveMode SaveMode { get; set; }

        public EventSubscriptionType EventSubscriptionType { get; set; }

        public System.Guid UserID { get; set; }

        public bool IsActive { get; set; }

        public bool IsAdd { get; set; }

        public bool IsEdit { get; set; }

        public bool IsDelete { get; set; }

        public string Filter { get; set; }

        public System.Guid? FilterID { get; set; }

        public string[] GroupNames { get; set; }
    }
}
