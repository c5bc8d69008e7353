/*
 * Exposes the known data source types and a name-to-Type lookup from DataSourceTypeManager.
 * FindType is static, so it can be called without a service instance.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class DataSourceTypeService : IDataSourceTypeService
    {
        public BaseConnectionDataSource[] DataSourceTypes { get { return DataSourceTypeManager.DataSourceTypes; } }
        public string ServiceName { get { return "Data Source Service"; } }


        public static System.Type FindType(string name)
        {
            return DataSourceTypeManager.FindType(name);
        }
    }

}
