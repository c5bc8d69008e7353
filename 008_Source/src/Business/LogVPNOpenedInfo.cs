namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogVPNOpenedInfo : LogConnectionInfo
    {
        public LogVPNOpenedInfo()
        {
        }

        public LogVPNOpenedInfo(Connection connection, string dataSourceID, string repositoryID)
            : base(connection, dataSourceID, null)
        {
            RepositoryID = repositoryID;
        }

    }
}
