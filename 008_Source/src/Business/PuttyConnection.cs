namespace Daldevel.RemoteDesktopManager.Business
{
    public class PuttyConnection
    {
        public int Port { get; set; }

        public string ProxyCredentialConnectionID { get; set; }
    }
}
