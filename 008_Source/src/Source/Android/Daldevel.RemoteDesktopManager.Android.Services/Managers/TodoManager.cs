using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class TodoManager
    {
        public const string CurrentUserVariableName = "$CURRENT_USER$";
        /// <summary>
        /// Placeholder stored in filters or assignments in place of a real user id.
        /// </summary>
        public static readonly Guid CurrentUserVariableGuid = new Guid("94C4D21A-9D9D-47BE-AD72-C2CF69DADF75");

        /// <summary>
        /// Matches the logged-in user's name against the name/guid pairs. If no pair matches, it
        /// returns the placeholder guid, so callers may store the placeholder rather than a real
        /// id.
        /// </summary>
        public static Guid CurrentUserGuid
        {
            get
            {
                foreach (var pair in UserManager.GetUserNamesForComboBox())
                {
                    if (pair.Key == SecurityManager.CurrentLoggedUserName)
					{
						return pair.Value;
					}
                }
                return CurrentUserVariableGuid;
            }
        }

        public static bool IsSupported
        {
            get
            {
				// Vault mode or the free edition turns to-dos off before the connection is
				// checked.
				if (ApplicationService.IsVault || SecurityManager.CurrentUser.IsFreeEdition)
				{
					return false;
				}
				// Needs a ready connection whose data source supports to-dos. Even then, the
				// result is false while offline.
				if (ConnectionManager.IsReady && ConnectionManager.DataSource != null && ConnectionManager.DataSource.Todo.IsSupported)
				{
					return !OfflineManager.IsOffline;
				}
				return false;
            }
        }

		public static bool IsUserSupported
		{
			get
			{
				if (SecurityManager.SecurityDataSource != null)
				{
					return SecurityManager.SecurityDataSource.IsUserSupported;
				}
				return false;
			}
		}

        public static void AssignMe(Connection connection, TodoAdapter todo)
        {
            // The guid may be the placeholder when the current user's name is not found.
            AssignTodoUser(connection, todo, CurrentUserGuid);
        }

        public static void AssignTodoStatus(Connection connection, TodoAdapter todo, TodoStatus todoStatus)
        {
            // A null to-do does nothing. Status is set on each user record, not on the to-do
            // entity itself.
            if (todo == null) return;

            foreach (var todoUser in todo.TodoUsers)
            {
                todoUser.StatusValue = todoStatus;
            }
            SaveTodoAdapter(connection, todo);
        }

        public static void AssignTodoUser(Connection connection, TodoAdapter todo, Guid userGuid)
        {
            if (todo == null || connection == null) return;

            if (todo.PrimaryTask != null)
            {
                todo.PrimaryTask.UserInfoID = userGuid;
                // Only a not-started primary task moves to in-progress. Tasks in any other state
                // keep their status.
                if (todo.Status == TodoStatus.NotStarted)
                {
                    todo.PrimaryTask.Status = (int)TodoStatus.InProgress;
                }
            }

            if (todo.Todo != null)
            {
                todo.Todo.UserInfoID = userGuid;
            }

            // Every user record gets the same user, so a to-do spread over several user records
            // ends up assigned to that one user.
            foreach (TodoUsersEntity t in todo.TodoUsers)
            {
                t.UserInfoID = userGuid;
            }

            SaveTodoAdapter(connection, todo);
        }

        public static SortableBindingList<TodoAdapter> GetTodos(TodoFilter todoFilter)
        {
            if (OfflineManager.IsOffline)
            {
                return new SortableBindingList<TodoAdapter>();
            }

            AdjustUserFilter(todoFilter);

            List<TodoAdapter> todos = ConnectionManager.DataSource.Todo.GetTodo(todoFilter);
            if (todos == null)
            {
                todos = new List<TodoAdapter>();
            }

            List<TodoAdapter> filteredTodos = new List<TodoAdapter>();
            foreach (TodoAdapter item in todos)
            {
                // Deleted items are dropped unless the filter asks to include them.
                if (item.Status == TodoStatus.Deleted)
                {
                    if (!todoFilter.IncludeDeleted)
                    {
                        continue;
                    }
                }
                filteredTodos.Add(item);
            }

            return new SortableBindingList<TodoAdapter>(filteredTodos);
        }

        public static TodoEntity NewTodo()
        {
            return new TodoEntity()
            {
                ID = Guid.NewGuid(),
                CreationDate = DateTime.Now
            };
        }

        public static TodoAdapter NewTodoAdapter()
        {
            var mainEntity = NewTodo();
            var result = new TodoAdapter(mainEntity, null);

            var todoUser = NewTodoUser(result);
            // The new user record becomes the primary link, and as the first entry it is saved
            // together with the to-do.
            mainEntity.PrimaryTodoUsersID = todoUser.ID;
            result.TodoUsers.Add(todoUser);

            return result;
        }

        public static TodoUsersEntity NewTodoUser(TodoAdapter todoAdapter)
        {
            return new TodoUsersEntity()
            {
                ID = Guid.NewGuid(),
                TodoID = todoAdapter.Todo.ID,
                CreationDate = DateTime.Now
            };
        }

        public static void SaveTodoAdapter(Connection connection, TodoAdapter todoAdapter)
        {
            GroupConnectionTypeManager.EnsureNonVirtualGroup(connection);

            foreach (var todoUsers in todoAdapter.TodoUsers)
            {
                // An unlinked user record takes the to-do's ID and a creation date. A linked one
                // only gets a new modified date.
                if (todoUsers.TodoID == Guid.Empty)
                {
                    todoUsers.TodoID = todoAdapter.Todo.ID;
                    todoUsers.CreationDate = DateTime.Now;
                }
                else
                {
                    todoUsers.ModifiedDate = DateTime.Now;
                }

                // A user record without a connection inherits the to-do's connection, if the to-do
                // has one.
                if (!todoUsers.ConnectionID.HasValue)
                {
                    if (todoAdapter.Todo.ConnectionID.HasValue)
                    {
                        todoUsers.ConnectionID = todoAdapter.Todo.ConnectionID;
                    }
                }
            }
            // With three user records, the first is saved with the to-do and the other two through
            // separate SaveTodoUsers calls. With no to-do, nothing is saved.
            SaveTodo(todoAdapter.Todo, todoAdapter.TodoUsers.FirstOrDefault());
            if (todoAdapter.Todo != null)
            {
                foreach (var otherTodoUsers in todoAdapter.TodoUsers.Skip(1))
                {
                    ConnectionManager.DataSource.Todo.SaveTodoUsers(otherTodoUsers);
                }
            }
        }

        private static void AdjustUserFilter(TodoFilter todoFilter)
        {
            if (ArrayUtils.IsNullOrEmpty(todoFilter.UserInfoID))
            {
                return;
            }

            // When the placeholder is present, one copy is removed and the logged-in user's id is
            // added if known. Without a known id, the filter just loses the placeholder.
            Guid dummyUser = todoFilter.UserInfoID.FirstOrDefault(userGuid => userGuid == CurrentUserVariableGuid);
            if (dummyUser != Guid.Empty)
            {
                var newFilterList = todoFilter.UserInfoID.ToList();
                newFilterList.Remove(dummyUser);
                if (SecurityManager.UserInfoID != null)
				{
					newFilterList.Add(SecurityManager.UserInfoID.Value);
				}
                todoFilter.UserInfoID = newFilterList.ToArray();
            }
        }

        private static void SaveTodo(TodoEntity todo, TodoUsersEntity todoUser)
        {
            if (todo == null) return;
            // The user record is passed along with the to-do and is then also saved on its own
            // when present.
            ConnectionManager.DataSource.Todo.SaveTodo(todo, todoUser);

            if (todoUser == null) return;
            ConnectionManager.DataSource.Todo.SaveTodoUsers(todoUser);
        }
    }
}
