namespace Daldevel.RemoteDesktopManager.Business
{
    public class PuttyConnection
    {
        public int Port { get; set; }

        public string ProxyCredentialConnectionID { get; set; }

        public string ProxyUserName { get; set; }

        public string ProxyDomain { get; set; }

        public string ProxyPassword { get; set; }
    }
}
