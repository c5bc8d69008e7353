/*
 * Forwards security group permission checks to RemoteDesktopManager.Managers.SecurityGroupManager.
 * These are add, edit and delete checks by group Guid, plus a delete check by group name, each
 * returning the manager's answer unchanged.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class SecurityGroupService : ISecurityGroupService
    {
        public string ServiceName
        {
            get
            {
                return "SecurityGroupService";
            }
        }

        public bool CanAdd(Guid securityGroupId)
        {
            return RemoteDesktopManager.Managers.SecurityGroupManager.CanAdd(securityGroupId);
        }

        public bool CanDelete(Guid securityGroupId)
        {
            return RemoteDesktopManager.Managers.SecurityGroupManager.CanDelete(securityGroupId);
        }

        /// <summary>
        /// Takes a group name string instead of a Guid and returns a CanSaveResult rather than a
        /// bool.
        /// </summary>
        public Business.CanSaveResult CanDeleteInGroup(string group)
        {
            return RemoteDesktopManager.Managers.SecurityGroupManager.CanDeleteInGroup(group);
        }

        public bool CanEdit(Guid securityGroupId)
        {
            return RemoteDesktopManager.Managers.SecurityGroupManager.CanEdit(securityGroupId);
        }
    }
}
