using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>A to-do with its users' statuses of it.</summary>
    public class TodoAdapter
    {
        public TodoAdapter(TodoEntity todo, TodoUsersEntity todoUsers)
        {
            Todo = todo;
            TodoUsers = new List<TodoUsersEntity>();
            if (todoUsers != null)
            {
                TodoUsers.Add(todoUsers);
            }
        }

        public TodoAdapter(TodoRow todoRow, TodoUsersRow todoUsersRow)
            : this(todoRow.ToEntity(), todoUsersRow.ToEntity())
        {
        }

        public TodoEntity Todo { get; }

        public List<TodoUsersEntity> TodoUsers { get; }
    }
}
