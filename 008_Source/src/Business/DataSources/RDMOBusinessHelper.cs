using System;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Conversions between the online service's records and the application's security and log objects.
    /// </summary>
    public static class RDMOBusinessHelper
    {
        public static DataTable ToDataTable(RDMOGroupInfo[] groupInfos)
        {
            var table = new DataTable("GroupInfo");
            table.Columns.Add("ID", typeof(Guid));
            table.Columns.Add("Name", typeof(string));
            foreach (var groupInfo in groupInfos ?? new RDMOGroupInfo[0])
            {
                table.Rows.Add(groupInfo.ID, groupInfo.Name);
            }

            return table;
        }

        public static RDMOGroupInfo ToRDMGroupInfo(GroupInfoRow groupInfo)
        {
            return new RDMOGroupInfo { ID = groupInfo.ID, Name = groupInfo.Name };
        }

        public static UserEntity ToUser(RDMOUserInfo userInfo)
        {
            if (userInfo == null)
            {
                return null;
            }

            return userInfo.User ?? new UserEntity
            {
                UserSecurity = new UserSecurityEntity { Name = userInfo.Email, IsAdministrator = userInfo.IsOwner },
                UserAccount = new UserAccountEntity { Email = userInfo.Email }
            };
        }

        public static RDMOLogEntry ToRDMOLogEntry(ConnectionLogEntity connectionLog)
        {
            return new RDMOLogEntry
            {
                ConnectionID = connectionLog.ConnectionID ?? Guid.Empty,
                UserName = connectionLog.Username,
                ConnectionUserName = connectionLog.ConnectionUsername,
                MachineName = connectionLog.MachineName,
                StartDateTime = connectionLog.StartDateTime ?? DateTime.Now,
                Prompt = connectionLog.Prompt
            };
        }
    }
}
