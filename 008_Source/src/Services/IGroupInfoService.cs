using System;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The user groups of the data source's security.
    /// </summary>
    public interface IGroupInfoService : IService
    {
        DataTable CreateGroupInfoDataTable();

        bool DeleteGroupInfo(Guid groupInfoID);

        bool DuplicateExists(string name, string existingID, RemoteDesktopManager.Managers.ISecurityManager manager);

        DataTable GetAllGroupInfos();

        DataTable GetGroupInfos(Guid userInfoID);

        SaveDataRowResult SaveGroupInfo(Business.GroupInfoRow groupInfo);
    }
}
