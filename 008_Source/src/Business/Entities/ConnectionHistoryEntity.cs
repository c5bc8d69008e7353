using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class ConnectionHistoryEntity
    {
        public int ID { get; set; }
        public Guid ConnectionID { get; set; }
        public string ModifiedUsername { get; set; }
        public DateTime ModifiedDate { get; set; }

        public const string DELETEDDATE_FIELD = "DateDeleted";
    }
}
