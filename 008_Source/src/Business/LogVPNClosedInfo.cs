namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogVPNClosedInfo : LogConnectionInfo
    {
        public LogVPNClosedInfo()
        {
        }

        public LogVPNClosedInfo(Connection connection, string dataSourceID, string repositoryID)
            : base(connection, dataSourceID, null)
        {
            RepositoryID = repositoryID;
        }

    }
}
