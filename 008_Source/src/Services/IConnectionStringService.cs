using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IConnectionStringService : IService
    {
        string[] DataProviderDisplayNames { get; }
        string[] DataSourceDisplayNames { get; }
        string[] PasswordParamNames { get; }
        string[] UserIdParamNames { get; }
        string GetDataProviderDisplayNameFromType(ConnectionStringDataProviderType providerType);
        string[] GetDataProvidersDisplayNamesFromDataSource(ConnectionStringDataSourceType dataSourceType);
        ConnectionStringDataProviderType GetDataProviderTypeFromDisplayName(string displayName);
        string GetDataSourceDisplayNameFromType(ConnectionStringDataSourceType sourceType);
        ConnectionStringDataSourceType GetDataSourceTypeFromDisplayName(string displayName);
        string UpdateConnectionStringToNewValue(string connectionString, string[] paramNames, string newValue, ConnectionStringDataProviderType providerType);
    }
}
