using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves to the user name and password of the PasswordBox account that the credential entry names.
    /// </summary>
    public class PasswordBoxCredentialResolver : CredentialResolver
    {
        public PasswordBoxCredentialResolver(CredentialsConnection credentials)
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

            PasswordBoxService.Init(credentials);
            var account = PasswordBoxService.SelectPasswordBoxEntry(credentials);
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
