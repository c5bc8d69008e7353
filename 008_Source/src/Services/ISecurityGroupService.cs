using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISecurityGroupService : IService
    {
        bool CanAdd(Guid securityGroupId);

        bool CanDelete(Guid securityGroupId);

        Business.CanSaveResult CanDeleteInGroup(string group);

        bool CanEdit(Guid securityGroupId);
    }
}
