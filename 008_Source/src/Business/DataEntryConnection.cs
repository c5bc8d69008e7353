namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryConnection
    {
        public string CredentialConnectionID { get; set; }

        public DataEntryType DataEntryType { get; set; }

        public string SendKeyCredentialConnectionID { get; set; }

        public string SoftwareSerials { get; set; }

        public string UserName { get; set; }

        public string Domain { get; set; }

        public string Password { get; set; }

        public string WebUserName { get; set; }

        public string WebDomain { get; set; }

        public string WebPassword { get; set; }
    }
}
