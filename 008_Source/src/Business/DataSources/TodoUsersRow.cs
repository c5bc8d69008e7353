using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The TodoUsers columns (a user's status of a to-do) of a row read with its to-do.
    /// </summary>
    public class TodoUsersRow
    {
        private readonly DataRow row;

        public TodoUsersRow(DataRow row)
        {
            this.row = row;
        }

        public TodoUsersEntity ToEntity()
        {
            return new TodoUsersEntity
            {
                ID = DataRowHelper.GetGuidField(row, "TodoUsersID"),
                TodoID = DataRowHelper.GetGuidField(row, "TodoUsersTodoID"),
                ConnectionID = DataRowHelper.GetGuidField(row, "TodoUsersConnectionID"),
                UserInfoID = DataRowHelper.GetGuidField(row, "TodoUsersUserInfoId"),
                Comment = DataRowHelper.GetStringField(row, "TodoUsersComment"),
                Status = (TodoStatus)DataRowHelper.GetIntField(row, "TodoUsersStatus"),
                CreationDate = DataRowHelper.GetDateTimeField(row, "TodoUsersCreationDate"),
                ModifiedDate = DataRowHelper.GetDateTimeField(row, "TodoUsersModifiedDate")
            };
        }
    }
}
