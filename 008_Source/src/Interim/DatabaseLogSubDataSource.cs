namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The members of DatabaseLogSubDataSource that the team server's log sub data source takes over.
    /// </summary>
    public class DatabaseLogSubDataSource : LogSubDataSource
    {
        public DatabaseLogSubDataSource()
        {
        }
    }
}
