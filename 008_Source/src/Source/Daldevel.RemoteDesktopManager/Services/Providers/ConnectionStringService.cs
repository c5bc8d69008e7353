/*
 * Gives access to connection-string helpers as a service object that holds no state; its members
 * forward to ConnectionStringManager. The getters expose name lists, and the conversion methods
 * map data-source and data-provider enum values to display names and back.
 * UpdateConnectionStringToNewValue takes a string array of parameter names, the same type as the
 * exposed password and user-id name lists.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ConnectionStringService : IConnectionStringService, IService
    {
        #region Constructor
        /// <summary>
        /// The constructor is empty because the class declares no fields.
        /// </summary>
        public ConnectionStringService()
        {
        }
        #endregion

        #region IConnectionStringService Member

        public string[] DataProviderDisplayNames { get { return ConnectionStringManager.DataProviderDisplayNames; } }
        public string[] DataSourceDisplayNames { get { return ConnectionStringManager.DataSourceDisplayNames; } }
        public string[] PasswordParamNames { get { return ConnectionStringManager.PasswordParamNames; } }
        /// <summary>
        /// A fixed string that does not come from ConnectionStringManager.
        /// </summary>
        public string ServiceName
        {
            get
            {
                return "Connection String Service";
            }
        }
        public string[] UserIdParamNames { get { return ConnectionStringManager.UserIdParamNames; } }

        public string GetDataProviderDisplayNameFromType(ConnectionStringDataProviderType providerType)
        {
            return ConnectionStringManager.GetDataProviderDisplayNameFromType(providerType);
        }

        /// <summary>
        /// Takes a data-source type and returns an array of provider display names, which a caller
        /// can pair with GetDataProviderTypeFromDisplayName to recover the enum value of the name
        /// picked.
        /// </summary>
        public string[] GetDataProvidersDisplayNamesFromDataSource(ConnectionStringDataSourceType dataSourceType)
        {
            return ConnectionStringManager.GetDataProvidersDisplayNamesFromDataSource(dataSourceType);
        }

        public ConnectionStringDataProviderType GetDataProviderTypeFromDisplayName(string displayName)
        {
            return ConnectionStringManager.GetDataProviderTypeFromDisplayName(displayName);
        }

        public string GetDataSourceDisplayNameFromType(ConnectionStringDataSourceType sourceType)
        {
            return ConnectionStringManager.GetDataSourceDisplayNameFromType(sourceType);
        }

        public ConnectionStringDataSourceType GetDataSourceTypeFromDisplayName(string displayName)
        {
            return ConnectionStringManager.GetDataSourceTypeFromDisplayName(displayName);
        }

        /// <summary>
        /// The providerType argument is forwarded unchanged, and the rewritten string comes back as
        /// the return value.
        /// </summary>
        public string UpdateConnectionStringToNewValue(string connectionString, string[] paramNames, string newValue, ConnectionStringDataProviderType providerType)
        {
            return ConnectionStringManager.UpdateConnectionStringToNewValue(connectionString, paramNames, newValue, providerType);
        }

        #endregion
    }
}
