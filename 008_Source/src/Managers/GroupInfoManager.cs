using System;
using System.Data;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The user groups of the logged user, kept for offline use.
    /// </summary>
    public static class GroupInfoManager
    {
        private static Guid[] offlineUserGroupInfos;

        public static Guid[] GetOfflineUserGroupInfos()
        {
            if (offlineUserGroupInfos == null && SecurityManager.UserInfoID.HasValue)
            {
                offlineUserGroupInfos = SecurityManager.GetUserGroupInfos(SecurityManager.UserInfoID.Value, true);
            }

            return offlineUserGroupInfos ?? new Guid[0];
        }

        public static void ResetCache()
        {
            offlineUserGroupInfos = null;
        }

        public static bool GroupInfoExists(Business.GroupInfoRow groupInfo)
        {
            return groupInfo != null && !string.IsNullOrEmpty(groupInfo.OriginalName);
        }

        public static DataTable CreateGroupInfoDataTable()
        {
            var table = new DataTable("GroupInfo");
            table.Columns.Add("ID", typeof(Guid));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Description", typeof(string));
            return table;
        }

        public static bool DeleteGroupInfo(Guid groupInfoID)
        {
            return SecurityManager.SecurityDataSource != null && SecurityManager.SecurityDataSource.DeleteGroupInfo(groupInfoID);
        }

        public static bool DuplicateExists(string name, string existingID, ISecurityManager manager)
        {
            var groupInfos = GetAllGroupInfos();
            return groupInfos != null && groupInfos.Rows.Cast<DataRow>().Any(r =>
                string.Equals(Convert.ToString(r["Name"]), name, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(Convert.ToString(r["ID"]), existingID, StringComparison.OrdinalIgnoreCase));
        }

        public static DataTable GetAllGroupInfos()
        {
            return SecurityManager.SecurityDataSource?.GetGroupInfos();
        }

        public static DataTable GetGroupInfos(Guid userInfoID, bool includeInherited)
        {
            return SecurityManager.SecurityDataSource?.GetGroupInfos(userInfoID);
        }

        public static SaveDataRowResult SaveGroupInfo(Business.GroupInfoRow groupInfo)
        {
            if (SecurityManager.SecurityDataSource == null)
            {
                return SaveDataRowResult.Error;
            }

            var result = SecurityManager.SecurityDataSource.SaveGroupInfo(groupInfo);
            ResetCache();
            return result;
        }
    }
}
