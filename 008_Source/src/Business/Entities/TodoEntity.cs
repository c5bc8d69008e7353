using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class TodoEntity
    {
        public Guid ID { get; set; }
        public Guid? ConnectionID { get; set; }
        public string Description { get; set; }

        public Guid AssignedToUserID { get; set; }

        public string Comment { get; set; }

        public TodoStatus Status { get; set; }

        public Guid? UserInfoID { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime? DueDate { get; set; }

        public string Name { get; set; }

        public int Priority { get; set; }

        public string Data { get; set; }

        public DateTime ModifiedDate { get; set; }

        public Guid? PrimaryTodoUsersID { get; set; }
    }
}
