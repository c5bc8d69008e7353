using System.Data;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Connections;
using System.Collections.Generic;
using System;
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class TodoSubDataSource : SubDataSource
    {
        public TodoSubDataSource()
        {
        }

        public TodoSubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }

        public virtual void DeleteTodos(Connection connection, IDbTransaction transaction)
        {
        }

        public virtual void SaveTodo(TodoEntity todo, TodoUsersEntity todoUsers)
        {
        }

        public virtual void SaveTodoUsers(TodoUsersEntity todoUsers)
        {
        }

        public virtual List<TodoAdapter> GetTodo(TodoFilter todoFilter)
        {
            return default(List<TodoAdapter>);
        }

        public virtual bool TodoExists(Guid todoID)
        {
            return false;
        }

        public virtual bool TodoUsersExists(Guid todoUsersID)
        {
            return false;
        }
    }
}
