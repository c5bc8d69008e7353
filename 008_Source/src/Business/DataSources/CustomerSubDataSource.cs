namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The customers kept by a data source.
    /// </summary>
    public class CustomerSubDataSource : SubDataSource
    {
    }
}
