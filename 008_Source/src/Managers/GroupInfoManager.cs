using System;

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

        /// <summary>
        /// True when the group was loaded from the data source (it keeps the name it was loaded with).
        /// </summary>
        public static bool GroupInfoExists(Business.GroupInfoRow groupInfo)
        {
            return !string.IsNullOrEmpty(groupInfo?.OriginalName);
        }
    }
}
