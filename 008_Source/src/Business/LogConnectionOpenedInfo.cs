using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogConnectionOpenedInfo : LogConnectionInfo
    {
        public LogConnectionOpenedInfo()
        {
            StartDateTime = DateTime.Now;
            StartDateTimeUtc = DateTime.UtcNow;
        }

        public LogConnectionOpenedInfo(Connection connection, string dataSourceID, string repositoryID, string message, string userName, Guid resultID)
            : this()
        {
            Connection = connection;
            DataSourceID = dataSourceID;
            RepositoryID = repositoryID;
            Message = message;
            UserName = userName;
            ResultID = resultID;
        }

        public string UserName { get; set; }

        public Guid? ResultID { get; set; }

        public OpenConnectionMode OpenConnectionMode { get; set; }

        public bool SupportClose { get; set; }

        public bool IsEmbedded { get; set; }


        public string ConnectionUserName => UserName;
    }
}
