namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataPrivateKey
    {
        public string PrivateKey { get; set; }

        public string Passphrase { get; set; }
    }
}
