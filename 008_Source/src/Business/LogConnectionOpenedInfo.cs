using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogConnectionOpenedInfo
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

        public Connection Connection { get; set; }

        public string DataSourceID { get; set; }

        public string RepositoryID { get; set; }

        public string Message { get; set; }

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
