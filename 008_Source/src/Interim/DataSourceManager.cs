using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of DataSourceManager (Source/test/Services.Android/Managers/DataSourceManager.cs) that the entry manager calls.
    /// </summary>
    public static class DataSourceManager
    {
        public static event EventHandler DataSourceChanged;

        public static BaseConnectionDataSource DataSource { get { return ConnectionManager.DataSource; } }

        public static DataSourceSettings DataSourceSettings { get { return ConnectionManager.DataSourceSettings; } }

        public static string DataSourceID => DataSource?.ID.ToString();

        public static BaseConnectionDataSource FindDataSource(string id)
        {
            return ConnectionManager.DataSources.FirstOrDefault(d => string.Equals(d.ID.ToString(), id, StringComparison.OrdinalIgnoreCase));
        }

        public static BaseConnectionDataSource FindDataSource(Guid id)
        {
            return ConnectionManager.DataSources.FirstOrDefault(d => d.ID == id);
        }

        public static bool ApplyPolicies(DataSourceSettings dataSourceSettings)
        {
            return true;
        }

        public static bool IsDataSourceOnline(BaseConnectionDataSource newDataSource)
        {
            return newDataSource != null;
        }

        public static void ProcesDataSourceSettingsPolicies()
        {
        }

        public static void ProcessDataSourceSystemMessage(DataSourceSettings dataSourceSettings, BaseConnectionDataSource connectionDataSource)
        {
        }

        public static bool UpgradeDatabase()
        {
            if (DataSource == null || !DataSource.IsUpgradeRequired)
                return true;

            return DataSource.Upgrade();
        }

        internal static void OnDataSourceChanged(BaseConnectionDataSource sender, EventArgs e)
        {
            DataSourceChanged?.Invoke(sender, e);
        }

        public static DataSourceSettings CreateNewDataSourceSettings()
        {
            return new DataSourceSettings { SecurityProviderName = DefaultSecurityProvider.ProviderName, DBID = Guid.NewGuid().ToString().ToUpperInvariant() };
        }
    }
}
