/*
 * Applies a private key to a connection by forwarding it to PrivateKeyManager.ApplyPrivateKey;
 * nothing is returned.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public class PrivateKeyService : IPrivateKeyService
    {
        public string ServiceName
        {
            get
            {
                return "PrivateKeyService";
            }
        }

        public void ApplyPrivateKey(Business.Connection connection)
        {
            RemoteDesktopManager.Managers.PrivateKeyManager.ApplyPrivateKey(connection);
        }
    }
}
