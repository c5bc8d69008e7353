/*
 * Exposes Zoho Vault access as a registered service by forwarding account lookup and vault
 * initialization unchanged to the static ZohoVaultManager; the class keeps no state of its own.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.ZohoVaultManagement;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ZohoVaultService : IZohoVaultService
    {
        public ZohoVaultService()
        {

        }

        public string ServiceName
        {
            get { return "ZohoVaultService service"; }
        }

        public Account GetAccount(string id)
        {
            return ZohoVaultManager.GetAccount(id);
        }

        public Account[] GetAccounts()
        {
            return ZohoVaultManager.GetAccounts();
        }

        /// <summary>
        /// The boolean result comes straight from ZohoVaultManager.
        /// </summary>
        public bool InitializeVault(string username, string password, string passphrase)
        {
            return ZohoVaultManager.InitializeVault(username, password, passphrase);
        }
    }
}
