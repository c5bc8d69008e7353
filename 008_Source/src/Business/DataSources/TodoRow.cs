using System;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The to-do columns of a row read from the Todo table.
    /// </summary>
    public class TodoRow
    {
        private readonly DataRow row;

        public TodoRow(DataRow row)
        {
            this.row = row;
        }

        public Guid ID => DataRowHelper.GetGuidField(row, "ID");

        public TodoEntity ToEntity()
        {
            var dueDate = DataRowHelper.GetDateTimeField(row, "DueDate");
            return new TodoEntity
            {
                ID = ID,
                ConnectionID = DataRowHelper.GetGuidField(row, "ConnectionID"),
                CreationDate = DataRowHelper.GetDateTimeField(row, "CreationDate"),
                DueDate = dueDate == DateTime.MinValue ? (DateTime?)null : dueDate,
                Name = DataRowHelper.GetStringField(row, "Name"),
                Priority = DataRowHelper.GetIntField(row, "Priority"),
                Data = DataRowHelper.GetStringField(row, "Data"),
                UserInfoID = DataRowHelper.GetGuidField(row, "UserInfoID"),
                ModifiedDate = DataRowHelper.GetDateTimeField(row, "ModifiedDate"),
                PrimaryTodoUsersID = DataRowHelper.GetNullableGuidField(row, "PrimaryTodoUsersID")
            };
        }
    }
}
