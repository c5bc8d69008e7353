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

        public static bool GroupInfoExists(Business.GroupInfoRow groupInfo)
        {
            return groupInfo != null && !string.IsNullOrEmpty(groupInfo.OriginalName);
        }
    }
}
