using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogConnectionOpenedInfo : LogConnectionInfo
    {
        public LogConnectionOpenedInfo()
        {
        }

        public LogConnectionOpenedInfo(Connection connection, string dataSourceID, string repositoryID, string message, string userName, Guid resultID)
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

        public string Prompt { get; set; }

        public OpenConnectionMode OpenConnectionMode { get; set; }

        public bool SupportClose { get; set; }

        public bool IsEmbedded { get; set; }


        public string ConnectionUserName => UserName;

        public DateTime StartDateTime { get; set; } = DateTime.Now;

        public DateTime StartDateTimeUtc { get; set; } = DateTime.UtcNow;

        public string Comment { get; set; }

        public bool HandleException { get; set; } = true;
    }
}
