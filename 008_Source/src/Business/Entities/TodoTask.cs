using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// One user's task of a to-do: who holds it and its status (as the number stored).
    /// </summary>
    public class TodoTask
    {
        private readonly TodoUsersEntity todoUsers;

        public TodoTask(TodoUsersEntity todoUsers)
        {
            this.todoUsers = todoUsers;
        }

        public Guid UserInfoID
        {
            get { return todoUsers.UserInfoID; }
            set { todoUsers.UserInfoID = value; }
        }

        public int Status
        {
            get { return (int)todoUsers.Status; }
            set { todoUsers.Status = (TodoStatus)value; }
        }
    }
}
