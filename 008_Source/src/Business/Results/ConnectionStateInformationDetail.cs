using System;

namespace Daldevel.RemoteDesktopManager.Business.Results
{
    public class ConnectionStateInformationDetail
    {
        public Guid ConnectionID { get; set; }
        public string UserName { get; set; }
        public string Comment { get; set; }
        public DateTime? ExpirationDate { get; set; }

        public Guid RepositoryID { get; set; }

        public Guid UserID { get; set; }

        public ConnectionStateType State { get; set; }

        public string MachineName { get; set; }

        public DateTime? CreationDate { get; set; }

        public string CreationUsername { get; set; }

        public string CreationLoggedUserName { get; set; }
    }
}
