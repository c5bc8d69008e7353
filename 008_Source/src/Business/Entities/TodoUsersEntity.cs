using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class TodoUsersEntity
    {
        public string Comment { get; set; }

        public Guid? ConnectionID { get; set; }

        public Guid ID { get; set; }

        public TodoStatus Status { get; set; }

        public Guid TodoID { get; set; }

        public Guid UserInfoID { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime ModifiedDate { get; set; }

        public TodoStatus StatusValue
        {
            get { return Status; }
            set { Status = value; }
        }
    }
}
