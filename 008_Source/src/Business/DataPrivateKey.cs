namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The private key an entry carries.
    /// </summary>
    public class DataPrivateKey
    {
        public string PrivateKey { get; set; }

        public string Passphrase { get; set; }
    }
}
