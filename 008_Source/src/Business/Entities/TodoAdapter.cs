using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// The task of the user the to-do is assigned to first.
        /// </summary>
        public TodoTask PrimaryTask
        {
            get
            {
                var primary = TodoUsers.FirstOrDefault(u => u.ID == Todo.PrimaryTodoUsersID) ?? TodoUsers.FirstOrDefault();
                return primary == null ? null : new TodoTask(primary);
            }
        }

        public TodoStatus Status => PrimaryTask == null ? TodoStatus.NotStarted : (TodoStatus)PrimaryTask.Status;
    }
}
