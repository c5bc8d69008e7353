using System;

namespace Daldevel.RemoteDesktopManager.Business.Results
{
    public class ConnectionStateInformationDetail
    {
        public Guid ConnectionID { get; set; }
        public string UserName { get; set; }
        public string Comment { get; set; }
        public DateTime? ExpirationDate { get; set; }
    }
}
