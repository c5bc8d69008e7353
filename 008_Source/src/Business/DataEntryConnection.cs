namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryConnection
    {
        public string CredentialConnectionID { get; set; }

        public DataEntryType DataEntryType { get; set; }

        public string SendKeyCredentialConnectionID { get; set; }

        public string SoftwareSerials { get; set; }
    }
}
