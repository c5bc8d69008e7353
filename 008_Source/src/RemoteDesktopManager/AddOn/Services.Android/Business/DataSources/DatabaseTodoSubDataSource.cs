using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Data;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public abstract class DatabaseTodoSubDataSource : TodoSubDataSource
    {
        /// <summary>
        /// The '?' placeholders are bound by position, so each parameter array passed with this
        /// text must list values in exactly this column order.
        /// </summary>
        private const string SqlInsertTodo = @"
INSERT INTO Todo
           (ID
           ,ConnectionID
           ,CreationDate
           ,DueDate
           ,Name
           ,Priority
           ,Data
           ,UserInfoID
           ,ModifiedDate
           ,PrimaryTodoUsersID)
     VALUES
           (?
           ,?
           ,?
           ,?
           ,?
           ,?
           ,?
           ,?
           ,?
           ,?)
";
        private const string SqlUpdateTodo = @"
UPDATE Todo
   SET 
      ConnectionID = ?
      ,DueDate = ?
      ,Name = ?
      ,Priority = ?
      ,Data = ?
      ,UserInfoID = ?
      ,ModifiedDate = ?
      ,PrimaryTodoUsersID = ?
 WHERE ID = ?
";

        private const string SqlInsertTodoUsers = @"
INSERT INTO TodoUsers
           (TodoUsersID
           ,TodoUsersTodoID
           ,TodoUsersConnectionID
           ,TodoUsersUserInfoId
           ,TodoUsersComment
           ,TodoUsersStatus
           ,TodoUsersCreationDate
           ,TodoUsersModifiedDate)
     VALUES
           (?
           ,?
           ,?
           ,?
           ,?
           ,?
           ,?
           ,?)
";
        private const string SqlUpdateTodoUsers = @"
UPDATE TodoUsers
   SET TodoUsersTodoID = ?
      ,TodoUsersConnectionID = ?
      ,TodoUsersUserInfoId = ?
      ,TodoUsersComment = ?
      ,TodoUsersStatus = ?
      ,TodoUsersCreationDate = ?
      ,TodoUsersModifiedDate = ?
 WHERE TodoUsersID = ?
";
        protected DatabaseTodoSubDataSource()
            : base()
        {
        }

        public override bool IsSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Resolved on every access with an 'as' cast, so it is null when Parent is any other type
        /// and the first member access in the methods below would then throw.
        /// </summary>
        protected DatabaseConnectionDataSource DataSource
        {
            get
            {
                return Parent as DatabaseConnectionDataSource;
            }
        }

        /// <summary>
        /// Returns null for a null filter or a null table; a query with no matching rows gives an
        /// empty list.
        /// </summary>
        public override List<TodoAdapter> GetTodo(TodoFilter todoFilter)
        {
            if (todoFilter == null)
            {
                return null;
            }

            List<IDbDataParameter> lstParams = new List<IDbDataParameter>();

            List<string> lstWhereCondition = new List<string>();

            // Each condition is paired with the parameters it names, so every condition added here
            // has at least one parameter and the parameter count tells later code whether a WHERE
            // clause is needed.
            if (todoFilter.TodoID != null)
            {
                lstParams.Add(DataSource.CreateParameter("@TodoID", DataSource.GetGuidValue(todoFilter.TodoID)));
                lstWhereCondition.Add("Todo.ID = @TodoID ");
            }

            if (todoFilter.ConnectionID != null)
            {
                lstParams.Add(DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidValue(todoFilter.ConnectionID)));
                lstWhereCondition.Add("Todo.ConnectionID = @ConnectionID ");
            }

            if (!ArrayUtils.IsNullOrEmpty(todoFilter.UserInfoID))
            {
                string paramNames = null;
                int i = 0;
                todoFilter.UserInfoID.ForEach(x =>
                {
                    lstParams.Add(DataSource.CreateParameter("@Todo_UserInfoID" + i.ToString(CultureInfo.InvariantCulture), DataSource.GetGuidValue(x)));
                    ++i;
                    paramNames = paramNames == null ? "@Todo_UserInfoID" + (i - 1) : paramNames + "," + "@Todo_UserInfoID" + (i - 1);
                });

                if (todoFilter.UserInfoID.Length == 1)
                {
                    lstWhereCondition.Add("(Todo.UserInfoID = @Todo_UserInfoID0 OR TodoTgSub.TodoUsersUserInfoId = @Todo_UserInfoID0)");
                }
                else
                {
                    lstWhereCondition.Add("(Todo.UserInfoID IN (" + paramNames + ") OR TodoTgSub.TodoUsersUserInfoId IN (" + paramNames + "))");
                }
            }

            // Same numbering scheme as the user list, applied to the status of the chosen
            // assignment row only.
            if (!ArrayUtils.IsNullOrEmpty(todoFilter.Status))
            {
                string paramNames = null;
                int i = 0;
                todoFilter.Status.ForEach(x =>
                {
                    lstParams.Add(DataSource.CreateParameter("@TodoUsersStatus" + i.ToString(CultureInfo.InvariantCulture), x));
                    ++i;
                    paramNames = paramNames == null ? "@TodoUsersStatus" + (i - 1) : paramNames + "," + "@TodoUsersStatus" + (i - 1);
                });

                if (todoFilter.Status.Length == 1)
                {
                    lstWhereCondition.Add("TodoTgSub.TodoUsersStatus = @TodoUsersStatus0");
                }
                else
                {
                    lstWhereCondition.Add("TodoTgSub.TodoUsersStatus IN (" + paramNames + ")");
                }
            }

            // The range applies only when both bounds are set; a lone start or end date is
            // ignored. BETWEEN includes both ends.
            if (todoFilter.DueStartDateTime != null && todoFilter.DueEndDateTime != null)
            {
                lstParams.Add(DataSource.CreateParameter("@DueStartDateTime", todoFilter.DueStartDateTime));
                lstParams.Add(DataSource.CreateParameter("@DueEndDateTime", todoFilter.DueEndDateTime));
                lstWhereCondition.Add("(Todo.DueDate BETWEEN @DueStartDateTime AND @DueEndDateTime) ");

            }

            if (todoFilter.CreationStartDateTime != null && todoFilter.CreationEndDateTime != null)
            {
                lstParams.Add(DataSource.CreateParameter("@CreationStartDateTime", todoFilter.CreationStartDateTime));
                lstParams.Add(DataSource.CreateParameter("@CreationEndDateTime", todoFilter.CreationEndDateTime));
                lstWhereCondition.Add("(Todo.CreationDate BETWEEN @CreationStartDateTime AND @CreationEndDateTime) ");
            }


            if (todoFilter.Active != null)
            {
                lstParams.Add(DataSource.CreateParameter("@TodoUsersActive", todoFilter.Active));
                lstWhereCondition.Add("TodoTgSub.TodoUsersActive = @TodoUsersActive ");
            }


            StringBuilder sbSQL = new StringBuilder(@"
SELECT Todo.ID as TodoID
           ,Todo.ConnectionID as TodoConnectionID
           ,Todo.CreationDate as TodoCreationDate
           ,Todo.DueDate as TodoDueDate
           ,Todo.Name as TodoName
           ,Todo.Priority as TodoPriority
           ,Todo.[Data] as TodoData
           ,Todo.UserInfoID as TodoUserInfoID
           ,Todo.ModifiedDate as TodoModifiedDate
           ,Todo.PrimaryTodoUsersID as TodoPrimaryTodoUsersID
     ,TodoTgSub.TodoUsersID
           ,TodoTgSub.TodoUsersTodoID
           ,TodoTgSub.TodoUsersConnectionID
           ,TodoTgSub.TodoUsersUserInfoId
           ,TodoTgSub.TodoUsersComment
           ,TodoTgSub.TodoUsersStatus
           ,TodoTgSub.TodoUsersCreationDate
     ,TodoTgSub.TodoUsersModifiedDate
 FROM Todo
      INNER JOIN(SELECT * FROM TodoUsers WHERE TodoUsers.TodoUsersID = 
(SELECT MIN(U.TodoUsersID) FROM TodoUsers U WHERE U.TodoUsersTodoID = TodoUsers.TodoUsersTodoID)) TodoTgSub ON Todo.ID = TodoTgSub.TodoUsersTodoID
");
            if (lstParams.Count > 0)
            {
                sbSQL.AppendLine(" WHERE ");
            }
            // Conditions are joined with AND between them and none after the last; for conditions
            // A, B and C the text reads A AND, B AND, C on separate lines.
            for (int i = 0; i < lstWhereCondition.Count; i++)
            {
                sbSQL.Append(lstWhereCondition[i]);
                if (lstWhereCondition.Count > 1 && i < (lstWhereCondition.Count - 1))
                {
                    sbSQL.AppendLine("AND");
                }
                else
                {
                    sbSQL.AppendLine(string.Empty);
                }
            }

            System.Data.DataTable table = null;
            table = DataSource.GetData(sbSQL.ToString(), lstParams.ToArray());

            if (table == null)
            {
                return null;
            }

            Dictionary<Guid, TodoAdapter> dicTodo = new Dictionary<Guid, TodoAdapter>();

            foreach (System.Data.DataRow row in table.Rows)
            {
                var todoRow = new TodoRow(row);
                var todoUsersRow = new TodoUsersRow(row);

                if (dicTodo.ContainsKey(todoRow.ID))
                {
                    dicTodo[todoRow.ID].TodoUsers.Add(todoUsersRow.ToEntity());
                }
                else
                {
                    var todoHelper = new TodoAdapter(todoRow, todoUsersRow);
                    dicTodo.Add(todoRow.ID, todoHelper);
                }

            }

            return dicTodo.Values.ToList();
        }

        public override void SaveTodo(TodoEntity todo, TodoUsersEntity todoUsers)
        {
            if (todo == null)
            {
                return;
            }

            // The insert stamps CreationDate with the local time and writes ModifiedDate as the
            // entity holds it.
            if (!TodoExists(todo.ID))
            {
                todo.CreationDate = DateTime.Now;

                IDbDataParameter[] parameters =
				{
					DataSource.CreateParameter("@ID",  DataSource.GetGuidValue(todo.ID)),
					DataSource.CreateParameter("@ConnectionID",  DataSource.GetGuidValue(todo.ConnectionID)),
					DataSource.CreateParameter("@CreationDate",  todo.CreationDate),
					DataSource.CreateParameter("@DueDate",  todo.DueDate),
					DataSource.CreateParameter("@Name",  todo.Name),
					DataSource.CreateParameter("@Priority",  todo.Priority),
					DataSource.CreateParameter("@Data",  todo.Data),
					DataSource.CreateParameter("@UserInfoID",  DataSource.GetGuidValue(SecurityManager.UserInfoID)),
					DataSource.CreateParameter("@ModifiedDate",  todo.ModifiedDate),
					DataSource.CreateParameter("@PrimaryTodoUsersID",  DataSource.GetGuidValue(todo.PrimaryTodoUsersID)),
				};

                int nRow = DataSource.ExecuteNonQuery(SqlInsertTodo, parameters);

            }
            else
            {
                // The update leaves CreationDate untouched because the UPDATE text does not set
                // it.
                todo.ModifiedDate = DateTime.Now;
                IDbDataParameter[] parameters =
					{
						DataSource.CreateParameter("@ConnectionID",  DataSource.GetGuidValue(todo.ConnectionID)),
						DataSource.CreateParameter("@DueDate",  todo.DueDate),
						DataSource.CreateParameter("@Name",  todo.Name),
						DataSource.CreateParameter("@Priority",  todo.Priority),
						DataSource.CreateParameter("@Data",  todo.Data),
						DataSource.CreateParameter("@UserInfoID",  DataSource.GetGuidValue(SecurityManager.UserInfoID)),
						DataSource.CreateParameter("@ModifiedDate",  todo.ModifiedDate),
						DataSource.CreateParameter("@PrimaryTodoUsersID",  DataSource.GetGuidValue(todo.PrimaryTodoUsersID)),
						DataSource.CreateParameter("@ID",  DataSource.GetGuidValue(todo.ID)),
					};
                var nRow = DataSource.ExecuteNonQuery(SqlUpdateTodo, parameters);

                // Only the update path checks the affected row count, and a count other than one
                // is logged without throwing.
                if (nRow != 1)
                {
                    LogManager.LogSilentError(string.Format("SQL Insert Todo Error affected {0} rows", nRow));
                }
            }


        }

        /// <summary>
        /// Same upsert pattern as SaveTodo: a null entity is ignored, the existence check picks
        /// INSERT or UPDATE, and the entity's CreationDate or ModifiedDate is set to local time
        /// before it is written.
        /// </summary>
        public override void SaveTodoUsers(TodoUsersEntity todoUsers)
        {
            if (todoUsers == null)
            {
                return;
            }

            if (!TodoUsersExists(todoUsers.ID))
            {
                todoUsers.CreationDate = DateTime.Now;

                IDbDataParameter[] parameters =
				{
					DataSource.CreateParameter("@TodoUsersID",  DataSource.GetGuidValue(todoUsers.ID)),
					DataSource.CreateParameter("@TodoUsersTodoID",  DataSource.GetGuidValue(todoUsers.TodoID)),
					DataSource.CreateParameter("@TodoUsersConnectionID",  DataSource.GetGuidValue(todoUsers.ConnectionID)),
					DataSource.CreateParameter("@TodoUsersUserInfoId",  DataSource.GetGuidValue(todoUsers.UserInfoID)),
					DataSource.CreateParameter("@TodoUsersComment",  todoUsers.Comment),
					DataSource.CreateParameter("@TodoUsersStatus",  todoUsers.Status),
					DataSource.CreateParameter("@TodoUsersCreationDate",  todoUsers.CreationDate),
					DataSource.CreateParameter("@TodoUsersModifiedDate",  todoUsers.ModifiedDate)
				};

                DataSource.ExecuteNonQuery(SqlInsertTodoUsers, parameters);

            }
            else
            {
                todoUsers.ModifiedDate = DateTime.Now;

                IDbDataParameter[] parameters =
				{
					DataSource.CreateParameter("@TodoUsersTodoID",  DataSource.GetGuidValue(todoUsers.TodoID)),
					DataSource.CreateParameter("@TodoUsersConnectionID",  DataSource.GetGuidValue(todoUsers.ConnectionID)),
					DataSource.CreateParameter("@TodoUsersUserInfoId",  DataSource.GetGuidValue(todoUsers.UserInfoID)),
					DataSource.CreateParameter("@TodoUsersComment",  todoUsers.Comment),
					DataSource.CreateParameter("@TodoUsersStatus",  todoUsers.Status),
					DataSource.CreateParameter("@TodoUsersCreationDate",  todoUsers.CreationDate),
					DataSource.CreateParameter("@TodoUsersModifiedDate",  todoUsers.ModifiedDate),
					DataSource.CreateParameter("@TodoUsersID",  DataSource.GetGuidValue(todoUsers.ID)),
				};
                var nRow = DataSource.ExecuteNonQuery(SqlUpdateTodoUsers, parameters);


            }
        }

        public override bool TodoExists(Guid todoID)
        {

            IDbDataParameter[] parameters =
			{
				DataSource.CreateParameter("@TodoID", DataSource.GetGuidValue(todoID))
			};

            return DataSource.ExecuteScalar("SELECT COUNT(*) FROM Todo WHERE ID = @TodoID", parameters) > 0;
        }

        public override bool TodoUsersExists(Guid todoUsersID)
        {

            IDbDataParameter[] parameters =
			{
				DataSource.CreateParameter("@TodoUsersID", DataSource.GetGuidValue(todoUsersID))
			};

            return DataSource.ExecuteScalar("SELECT COUNT(*) FROM TodoUsers WHERE TodoUsersID = @TodoUsersID", parameters) > 0;
        }

        public override void DeleteTodos(Connection connection, IDbTransaction transaction)
        {
            DataSource.ExecuteNonQuery("DELETE FROM TodoUsers WHERE TodoUsersConnectionID = @ConnectionID", transaction, DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidValue(connection.ID)));
            DataSource.ExecuteNonQuery("DELETE FROM Todo WHERE ConnectionID = @ConnectionID", transaction, DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidValue(connection.ID)));
        }

    }
}
