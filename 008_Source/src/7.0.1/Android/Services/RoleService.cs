/*
 * Forwards role administration to RemoteDesktopManager.Managers.RoleManager: listing roles and
 * role names, mapping role IDs to names, saving and deleting. Each call returns the manager's
 * result unchanged, with no state kept here.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class RoleService : IRoleService
    {
        public string ServiceName
        {
            get
            {
                return "RoleService";
            }
        }

        public bool DeleteRole(Business.Entities.RoleEntity role)
        {
            return RemoteDesktopManager.Managers.RoleManager.DeleteRole(role);
        }

        public string[] GetAllRoleNames()
        {
            return RemoteDesktopManager.Managers.RoleManager.GetAllRoleNames();
        }

        public Business.Entities.RoleEntity[] GetAllRoles()
        {
            return RemoteDesktopManager.Managers.RoleManager.GetAllRoles();
        }

        /// <summary>
        /// Role IDs are strings here, while SaveRole takes user group identifiers as Guids.
        /// </summary>
        public string[] GetRoleNames(string[] roleIDs)
        {
            return RemoteDesktopManager.Managers.RoleManager.GetRoleNames(roleIDs);
        }

        /// <summary>
        /// The role and its user group Guids are saved in one manager call, and the resulting
        /// SaveDataRowResult is returned for the caller to inspect.
        /// </summary>
        public SaveDataRowResult SaveRole(Business.Entities.RoleEntity role, Guid[] userGroupInfos)
        {
            return RemoteDesktopManager.Managers.RoleManager.SaveRole(role, userGroupInfos);
        }
    }
}
