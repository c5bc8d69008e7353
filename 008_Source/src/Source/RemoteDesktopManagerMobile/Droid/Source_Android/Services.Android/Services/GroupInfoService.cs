/*
 * Reads, saves, deletes and checks group information records through the static GroupInfoManager
 * and returns DataTable objects for the listing calls. Nothing is stored between calls.
 */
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
            return RemoteDesktopManager.Managers.GroupInfoManager.CreateGroupInfoDataTable();
        }

        public bool DeleteGroupInfo(Guid groupInfoID)
        {
            return RemoteDesktopManager.Managers.GroupInfoManager.DeleteGroupInfo(groupInfoID);
        }

        /// <summary>
        /// The caller's security manager is forwarded, so the duplicate check runs against
        /// whichever ISecurityManager the caller supplies.
        /// </summary>
        public bool DuplicateExists(string name, string existingID, RemoteDesktopManager.Managers.ISecurityManager manager)
        {
            return RemoteDesktopManager.Managers.GroupInfoManager.DuplicateExists(name, existingID, manager);
        }

        public DataTable GetAllGroupInfos()
        {
            return RemoteDesktopManager.Managers.GroupInfoManager.GetAllGroupInfos();
        }

        /// <summary>
        /// Adds a constant true as the manager's second argument, while the interface takes only
        /// the user id.
        /// </summary>
        public DataTable GetGroupInfos(Guid userInfoID)
        {
            return RemoteDesktopManager.Managers.GroupInfoManager.GetGroupInfos(userInfoID, true);
        }

        public SaveDataRowResult SaveGroupInfo(Business.GroupInfoRow groupInfo)
        {
            return RemoteDesktopManager.Managers.GroupInfoManager.SaveGroupInfo(groupInfo);
        }
    }
}
