using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>A to-do's per-user status, as the team server keeps it.</summary>
    public class RDMSTodoUsers : TodoUsersEntity
    {
        public string TodoUsersComment { get => Comment; set => Comment = value; }

        public Guid? TodoUsersConnectionID { get => ConnectionID; set => ConnectionID = value; }

        public Guid TodoUsersID { get => ID; set => ID = value; }

        public TodoStatus TodoUsersStatus { get => Status; set => Status = value; }

        public Guid TodoUsersTodoID { get => TodoID; set => TodoID = value; }

        public Guid TodoUsersUserInfoID { get => UserInfoID; set => UserInfoID = value; }
    }
}
