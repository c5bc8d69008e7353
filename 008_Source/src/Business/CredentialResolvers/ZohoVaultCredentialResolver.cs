using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves to the user name and password of the Zoho Vault account that the credential entry names.
    /// </summary>
    public class ZohoVaultCredentialResolver : CredentialResolver
    {
        public ZohoVaultCredentialResolver(CredentialsConnection credentials)
            : base(credentials)
        {
        }

        public override bool Execute(CredentialsConnection credentials, Connection owner, CredentialRepositoryDestination destination)
        {
            credentials = credentials ?? Credentials;
            if (credentials == null)
            {
                return false;
            }

            if (!ZohoVaultService.InitializeVault(credentials.ZohoVaultAccountName, credentials.ZohoVaultPassword, credentials.ZohoVaultPassphrase))
            {
                return false;
            }

            var selected = UIService.ShowSelectZohoVaultEntry(credentials);
            var account = selected.Canceled ? null : ZohoVaultService.GetAccount(selected.UuId);
            if (account == null)
            {
                return false;
            }

            UserName = account.Username;
            Password = account.Password;
            return true;
        }
    }
}
