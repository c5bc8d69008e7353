using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The users of the selected data source, read through its security and kept until a user is saved or deleted.
    /// </summary>
    public static class UserManager
    {
        private static UserEntity[] users;

        public static UserEntity[] GetAllUsers(bool useCache = true)
        {
            if (!useCache || users == null)
            {
                users = SecurityManager.SecurityDataSource?.GetUsers() ?? new UserEntity[0];
            }

            return users;
        }

        /// <summary>
        /// A table of the users: their ID and name.
        /// </summary>
        public static DataTable CreateUserInfoDataTable()
        {
            var table = new DataTable("UserInfo");
            table.Columns.Add("ID", typeof(Guid));
            table.Columns.Add("Name", typeof(string));
            foreach (var user in GetAllUsers().Where(u => u.UserSecurity != null))
            {
                table.Rows.Add(user.UserSecurity.ID, user.UserSecurity.Name);
            }

            return table;
        }

        public static bool DeleteUser(UserEntity user)
        {
            users = null;
            return SecurityManager.SecurityDataSource != null && SecurityManager.SecurityDataSource.DeleteUser(user);
        }

        public static string GetUserNameByUserInfoID(Guid userInfoID)
        {
            return GetAllUsers().FirstOrDefault(u => u.UserSecurity != null && u.UserSecurity.ID == userInfoID)?.UserSecurity.Name;
        }

        public static List<KeyValuePair<string, Guid>> GetUserNamesForComboBox()
        {
            return GetAllUsers().Where(u => u.UserSecurity != null)
                .Select(u => new KeyValuePair<string, Guid>(u.UserSecurity.Name, u.UserSecurity.ID))
                .OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        public static SaveDataRowResult SaveUser(UserEntity user, bool editMode, string password, SecuritySubDataSource.SaveUserInfoCustomData customData, Guid[] userGroupInfos, SaveUserElement saveElement)
        {
            users = null;
            return SecurityManager.SecurityDataSource == null
                ? SaveDataRowResult.Failed
                : SecurityManager.SecurityDataSource.SaveUser(user, editMode, password, customData, userGroupInfos, saveElement);
        }

        /// <summary>
        /// Whether another user than the one with the existing ID already has the name.
        /// </summary>
        public static bool UserInfoDuplicateExists(string name, string existingID, ISecurityManager manager)
        {
            return GetAllUsers(false).Any(u => u.UserSecurity != null
                && string.Equals(u.UserSecurity.Name, name, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(u.UserSecurity.ID.ToString(), existingID, StringComparison.OrdinalIgnoreCase));
        }
    }
}
