using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRoleService : IService
    {
        bool DeleteRole(Business.Entities.RoleEntity role);

        string[] GetAllRoleNames();

        Business.Entities.RoleEntity[] GetAllRoles();

        string[] GetRoleNames(string[] roleIDs);

        SaveDataRowResult SaveRole(Business.Entities.RoleEntity role, Guid[] userGroupInfos);
    }
}
