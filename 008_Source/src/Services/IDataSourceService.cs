using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IDataSourceService : IService
    {
        event EventHandler DataSourceChanged;

        DataSourceSessionState CurrentSessionState { get; }
        BaseConnectionDataSource DataSource { get; }
        string DataSourceId { get; }
        string DataSourceID { get; }
        DataSourceSettings DataSourceSettings { get; }
        string DBID { get; }
        bool DisableDataSourceChanged { get; set; }
        bool DisableRefresh { get; set; }
        bool IsReadOnly { get; }
        bool IsReadyOrOffline { get; }
        bool MergeCredentials { get; }
        DataSourceUserSettings UserSettings { get; }

        bool CanSaveDataSourcePassword(BaseConnectionDataSource dataSource);
        BaseConnectionDataSource CreatePrivateVaultXmlDataSource();
        BaseConnectionDataSource FindDataSource(Guid id);
        BaseConnectionDataSource FindDataSourceByDBID(string dbid);
        void SaveUserSettings();
        void SelectDataSource();
        void Tick();
    }
}
