using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// What the current user may do in a security group: an administrator anything, another user what the groups he
    /// belongs to give access to.
    /// </summary>
    public static class SecurityGroupManager
    {
        public static bool CanAdd(Guid securityGroupId)
        {
            return HasAccess(securityGroupId);
        }

        public static bool CanDelete(Guid securityGroupId)
        {
            return HasAccess(securityGroupId);
        }

        public static bool CanEdit(Guid securityGroupId)
        {
            return HasAccess(securityGroupId);
        }

        /// <summary>
        /// Whether the entries of a group (a folder of entries) may be deleted: the folder's security group decides.
        /// </summary>
        public static CanSaveResult CanDeleteInGroup(string group)
        {
            var folder = string.IsNullOrEmpty(group) ? null : ConnectionManager.FindConnectionGroup(group, true);
            return SecurityManager.HasAccess(folder?.SecurityGroup, UserGroups()) ? CanSaveResult.Allowed : CanSaveResult.Denied;
        }

        private static bool HasAccess(Guid securityGroupId)
        {
            return SecurityManager.HasAccess(securityGroupId == Guid.Empty ? null : securityGroupId.ToString(), UserGroups());
        }

        internal static Guid[] UserGroups()
        {
            return SecurityManager.UserInfoID.HasValue ? SecurityManager.GetUserGroupInfos(SecurityManager.UserInfoID.Value, true) : new Guid[0];
        }
    }
}
