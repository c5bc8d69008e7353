/*
 * Contract for data sources whose automatic refresh can be stopped and started again.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
  public interface IAutoRefreshDataSource
  {
    void StopDataSourceAutoRefresh();
    void StartDataSourceAutoRefresh();
  }
}
