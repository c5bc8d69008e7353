using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Entry data kept beside an entry in a data source's table, and conversions between the online service's records and the security and log objects.
    /// </summary>
    public static class RDMOBusinessHelper
    {
        /// <summary>
        /// The entry's searchable details (host and user name) as one line.
        /// </summary>
        public static string GetMetaDataString(Connection connection)
        {
            return connection == null ? null : string.Join("|", connection.Host, connection.HostUserName);
        }

        public static System.Data.DataTable ToDataTable(RDMOGroupInfo[] groupInfos)
        {
            var table = new System.Data.DataTable("GroupInfo");
            table.Columns.Add("ID", typeof(System.Guid));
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
                ID = connectionLog.ID,
                ConnectionID = connectionLog.ConnectionID ?? System.Guid.Empty,
                ConnectionName = connectionLog.ConnectionName,
                GroupName = connectionLog.GroupName,
                Message = connectionLog.Message,
                Comment = connectionLog.Comment,
                EndDateTime = connectionLog.EndDateTime,
                UserName = connectionLog.Username,
                ConnectionUserName = connectionLog.ConnectionUsername,
                MachineName = connectionLog.MachineName,
                StartDateTime = connectionLog.StartDateTime ?? System.DateTime.Now,
                Prompt = connectionLog.Prompt
            };
        }
    }
}
