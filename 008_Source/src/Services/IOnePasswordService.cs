using Daldevel.RemoteDesktopManager.Business;
using OnePasswordManagement;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IOnePasswordService : IService
    {
        OnePassword.Vault[] Vaults { get; }

        Keychain GetKeyChain(string databaseName);

        Keychain GetKeyChain(string databaseName, string password);

        Keychain GetKeyChain(CredentialsConnection credentialsConnection);

        KeychainItem SelectOnePasswordEntry(CredentialsConnection credentialConnection);

        bool Initialize(string username, string password, string accountKey, string uuid, OnePasswordWebEndpoint endpoint);
    }
}
