namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The private key an entry carries.
    /// </summary>
    public class DataPrivateKey
    {
    }
}
