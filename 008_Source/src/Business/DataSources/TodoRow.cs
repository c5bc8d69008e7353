using System;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The to-do columns (aliased Todo*) of a row read from the Todo table.
    /// </summary>
    public class TodoRow
    {
        private readonly DataRow row;

        public TodoRow(DataRow row)
        {
            this.row = row;
        }

        public Guid ID => DataRowHelper.GetGuidField(row, "TodoID");

        public TodoEntity ToEntity()
        {
            var dueDate = DataRowHelper.GetDateTimeField(row, "TodoDueDate");
            return new TodoEntity
            {
                ID = ID,
                ConnectionID = DataRowHelper.GetGuidField(row, "TodoConnectionID"),
                CreationDate = DataRowHelper.GetDateTimeField(row, "TodoCreationDate"),
                DueDate = dueDate == DateTime.MinValue ? (DateTime?)null : dueDate,
                Name = DataRowHelper.GetStringField(row, "TodoName"),
                Priority = DataRowHelper.GetIntField(row, "TodoPriority"),
                Data = DataRowHelper.GetStringField(row, "TodoData"),
                UserInfoID = DataRowHelper.GetGuidField(row, "TodoUserInfoID"),
                ModifiedDate = DataRowHelper.GetDateTimeField(row, "TodoModifiedDate"),
                PrimaryTodoUsersID = DataRowHelper.GetNullableGuidField(row, "TodoPrimaryTodoUsersID")
            };
        }
    }
}
