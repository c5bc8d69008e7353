using System;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class GroupInfoService : IGroupInfoService
    {
        public GroupInfoService()
        {
        }


        public string ServiceName { get { return "GroupInfoService"; } }

        public DataTable CreateGroupInfoDataTable()
        {
            return Managers.GroupInfoManager.CreateGroupInfoDataTable();
        }

        public bool DeleteGroupInfo(Guid groupInfoID)
        {
            return Managers.GroupInfoManager.DeleteGroupInfo(groupInfoID);
        }

        public bool DuplicateExists(string name, string existingID, Managers.ISecurityManager manager)
        {
            return Managers.GroupInfoManager.DuplicateExists(name, existingID, manager);
        }

        public DataTable GetAllGroupInfos()
        {
            return Managers.GroupInfoManager.GetAllGroupInfos();
        }

        public DataTable GetGroupInfos(Guid userInfoID)
        {
            return Managers.GroupInfoManager.GetGroupInfos(userInfoID, true);
        }

        public SaveDataRowResult SaveGroupInfo(Business.GroupInfoRow groupInfo)
        {
            return Managers.GroupInfoManager.SaveGroupInfo(groupInfo);
        }
    }
}
