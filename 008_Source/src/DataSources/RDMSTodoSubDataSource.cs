using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSTodoSubDataSource : TodoSubDataSource
    {
        public RDMSTodoSubDataSource()
        {

        }

        public override bool IsSupported
        {
            get
            {
                // Support depends only on the parent having reported a non-empty server version.
                return !string.IsNullOrEmpty(DataSource.ServerVersion);
            }
        }
        
        protected RDMSConnectionDataSource DataSource
        {
            // The as-cast yields null when Parent is of another type.
            get { return Parent as RDMSConnectionDataSource; }
        }

        public override List<TodoAdapter> GetTodo(TodoFilter todoFilter)
        {

            // A null filter or a null client answer both give null rather than an empty list.
            if (todoFilter == null)
            {
                return null;
            }

            RDMSTodoFilter filter = new RDMSTodoFilter();
            filter.TodoID = todoFilter.TodoID;
            filter.ConnectionID = todoFilter.ConnectionID;
            filter.UserInfoIDs = todoFilter.UserInfoID;
            filter.DueStartDateTime = todoFilter.DueStartDateTime;
            filter.DueEndDateTime = todoFilter.DueEndDateTime;
            filter.CreationStartDateTime = todoFilter.CreationStartDateTime;
            filter.CreationEndDateTime = todoFilter.CreationEndDateTime;
            filter.Active = todoFilter.Active;

            // Status is copied only when it has entries, cast element by element to int; otherwise
            // the filter's own default stays.
            if (!ArrayUtils.IsNullOrEmpty(todoFilter.Status))
            {
                filter.Status = todoFilter.Status.Cast<int>().ToArray();
            }

            TodoEntity[] todos = DataSource.Client.GetTodoData(filter);
            
            if (todos == null)
            {
                return null;
            }

            // Each entity is wrapped with null as the adapter's second argument.
            return todos.Select(x=>new TodoAdapter(x, null)).ToList();

        }

        public override void DeleteTodos(Connection connection, IDbTransaction transaction)
        {

        }

        public override void SaveTodo(TodoEntity todo, TodoUsersEntity todoUsers)
        {
            if (todo == null)
            {
                return;
            }

            TodoEntity entity = todo;

            entity.UserInfoID = SecurityManager.UserInfoID;

            if (todoUsers != null)
            {
                entity.Comment = todoUsers.Comment;
                entity.Status = todoUsers.Status;
                entity.AssignedToUserID = todoUsers.UserInfoID;
            }

            BaseResultEntity result = DataSource.Client.SaveTodo(entity);
            if (result.Result != SaveResult.Saved)
            {
                // The message joins the translated text and the string form of the result.
                UIService.ShowErrorMessage(Translation.Value("adapter_not_saved") + " " + (string)result, false);
            }
        }

        public override void SaveTodoUsers(TodoUsersEntity todoUsers)
        {
            if (todoUsers == null)
            {
                return;
            }

            // Each field is copied onto the client's own type.
            RDMSTodoUsers entity = new RDMSTodoUsers();

            entity.TodoUsersComment = todoUsers.Comment;
            entity.TodoUsersConnectionID = todoUsers.ConnectionID;
            entity.TodoUsersID = todoUsers.ID;
            entity.TodoUsersStatus = todoUsers.Status;
            entity.TodoUsersTodoID = todoUsers.TodoID;
            entity.TodoUsersUserInfoID = todoUsers.UserInfoID;

            BaseResultEntity result = DataSource.Client.SaveTodoUsers(entity);
            if (result.Result != SaveResult.Saved)
            {
                bool ret = UIService.ShowErrorMessage(Translation.Value("adapter_not_saved") + " " + (string)result, false);
            }


        }
    }
}
