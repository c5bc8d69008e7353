using System.Linq;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>Copies of the team server's entities as the data calls' record types (field by field, through JSON).</summary>
    public static class RDMOConversions
    {
        public static RDMODataSourceSettings ToRDMO(this DataSourceSettingsEntity entity)
        {
            return Copy<RDMODataSourceSettings>(entity);
        }

        public static RDMODataSourceInfo ToRDMO(this DataSourceInfoEntity entity)
        {
            return Copy<RDMODataSourceInfo>(entity);
        }

        public static RDMOAttachmentItem[] ToRDMOs(this AttachmentItem[] items)
        {
            return items?.Select(Copy<RDMOAttachmentItem>).ToArray();
        }

        public static RDMOConnectionInfo[] ToRDMOs(this ConnectionInfoEntity[] items)
        {
            return items?.Select(Copy<RDMOConnectionInfo>).ToArray();
        }

        public static RDMOGroupInfo[] ToRDMOs(this GroupInfoEntity[] items)
        {
            return items?.Select(Copy<RDMOGroupInfo>).ToArray();
        }

        public static ConnectionInfoEntity ToConnectionInfoEntity(this RDMOConnectionInfo connection)
        {
            return connection;
        }

        public static ConnectionInfoEntity[] ToEntities(this RDMOConnectionInfo[] connections)
        {
            return connections;
        }

        public static DataSourceSettingsEntity ToDataSourceSettingsEntity(this RDMODataSourceSettings settings)
        {
            return settings;
        }

        public static TodoUsersEntity TodoUsersEntity(this RDMSTodoUsers todoUsers)
        {
            return todoUsers;
        }

        public static RDMOConnectionInfo ToRDMO(this ConnectionInfoEntity entity)
        {
            return Copy<RDMOConnectionInfo>(entity);
        }

        public static RDMOConnectionMetaData ToMetaData(this Connection connection)
        {
            return new RDMOConnectionMetaData { ConnectionType = connection.ConnectionType, Group = connection.Group, Name = connection.Name };
        }

        public static RDMOSaveResult ToRDMO(this SaveResult result)
        {
            switch (result)
            {
                case SaveResult.OK:
                    return RDMOSaveResult.Success;
                case SaveResult.AccessDenied:
                    return RDMOSaveResult.AccessDenied;
                default:
                    return RDMOSaveResult.Error;
            }
        }

        public static RDMODeleteResult ToRDMODeleteResult(this SaveResult result)
        {
            switch (result)
            {
                case SaveResult.OK:
                    return RDMODeleteResult.Success;
                case SaveResult.AccessDenied:
                    return RDMODeleteResult.AccessDenied;
                default:
                    return RDMODeleteResult.Error;
            }
        }

        public static RDMOAccountInfo ToEntities(this RDMOAccountInfo accountInfo)
        {
            return accountInfo;
        }

        private static T Copy<T>(object entity) where T : class
        {
            return entity == null ? null : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(entity));
        }

        public static RDMODataSourceInfo ToRDMO(this InfoDataEntity<DataSourceInfoEntity> entity)
        {
            return entity == null ? null : entity.Data.ToRDMO();
        }

        public static RDMOAttachmentItem[] ToRDMOs(this InfoMultipleDataEntity<AttachmentItem> items)
        {
            return items == null ? null : items.Data.ToRDMOs();
        }

        public static RDMOGroupInfo[] ToRDMOs(this InfoMultipleDataEntity<GroupInfoEntity> items)
        {
            return items == null ? null : items.Data.ToRDMOs();
        }
    }
}
