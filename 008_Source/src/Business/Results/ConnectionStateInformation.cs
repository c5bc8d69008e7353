namespace Daldevel.RemoteDesktopManager.Business.Results
{
    public class ConnectionStateInformation
    {
        public System.Guid ConnectionID { get; set; }

        public System.Guid UserID { get; set; }

        public ConnectionStateType State { get; set; }

        public System.DateTime? ExpirationDate { get; set; }

        public string MachineName { get; set; }
    }
}
