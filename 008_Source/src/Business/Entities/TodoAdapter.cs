namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>A to-do with the current user's status of it.</summary>
    public class TodoAdapter
    {
        public TodoAdapter(TodoEntity todo, TodoUsersEntity todoUsers)
        {
            Todo = todo;
            TodoUsers = todoUsers;
        }

        public TodoEntity Todo { get; }

        public TodoUsersEntity TodoUsers { get; }
    }
}
