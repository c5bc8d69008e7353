using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>The team server's record forms of entries and data-source settings.</summary>
    public static class RDMSBusinessHelper
    {
        /// <summary>An entry as the server keeps it: its name, group and type in the clear, its XML as the security provider encrypts it.</summary>
        public static RDMOConnectionInfo ToRDMOConnectionInfo(BaseConnectionDataSource dataSource, Connection connection, ISecurityProvider provider)
        {
            Guid securityGroup;
            return new RDMOConnectionInfo
            {
                ID = connection.ID,
                Name = connection.Name,
                RepositoryID = connection.RepositoryID,
                SecurityGroup = Guid.TryParse(connection.SecurityGroup, out securityGroup) ? securityGroup : (Guid?)null,
                MetaData = new RDMOConnectionMetaData { Name = connection.Name, Group = connection.Group, ConnectionType = connection.ConnectionType },
                Data = provider.Encrypt(dataSource, connection)
            };
        }

        public static RDMOConnectionInfo[] ToRDMOConnectionInfos(BaseConnectionDataSource dataSource, Connection[] connections, ISecurityProvider provider)
        {
            return connections.Select(c => ToRDMOConnectionInfo(dataSource, c, provider)).ToArray();
        }

        /// <summary>The data source's settings as the server keeps them (their XML).</summary>
        public static RDMODataSourceSettings ToRDMODataSourceSettings(DataSourceSettings settings)
        {
            return new RDMODataSourceSettings { Settings = SerializationManager.SaveObjectToString(settings) };
        }

        /// <summary>The groups as a table of ID, Name and Description rows.</summary>
        public static System.Data.DataTable ToDataTable(GroupInfoEntity[] groupInfos)
        {
            var table = new System.Data.DataTable("GroupInfo");
            table.Columns.Add("ID", typeof(Guid));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Description", typeof(string));
            foreach (var groupInfo in groupInfos ?? new GroupInfoEntity[0])
            {
                table.Rows.Add(groupInfo.ID, groupInfo.Name, groupInfo.Description);
            }

            return table;
        }

        public static RoleEntity[] ToRoleEntities(RoleInfoEntity[] roleInfos)
        {
            return (roleInfos ?? new RoleInfoEntity[0]).Cast<RoleEntity>().ToArray();
        }

        public static UserEntity[] ToUserEntities(UserInfoEntity[] userInfos)
        {
            return (userInfos ?? new UserInfoEntity[0]).Cast<UserEntity>().ToArray();
        }

        public static RDMOGroupInfo ToRDMOGroupInfo(GroupInfoRow groupInfo)
        {
            return new RDMOGroupInfo { ID = groupInfo.ID, Name = groupInfo.Name, Description = groupInfo.Description };
        }
    }
}
