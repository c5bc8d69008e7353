using Daldevel.ZohoVaultManagement;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IZohoVaultService : IService
    {
        Account GetAccount(string id);

        Account[] GetAccounts();

        bool InitializeVault(string username, string password, string passphrase);
    }
}
