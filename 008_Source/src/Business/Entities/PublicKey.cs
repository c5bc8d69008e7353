namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The server's RSA public key, as hex strings.
    /// </summary>
    public class PublicKey
    {
        public string Exponent { get; set; }
        public string Modulus { get; set; }
    }
}
