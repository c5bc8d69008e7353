using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves to the user name and password of the LastPass account that the credential entry names.
    /// </summary>
    public class LastPassCredentialResolver : CredentialResolver
    {
        public LastPassCredentialResolver(CredentialsConnection credentials)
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

            LastPassService.Init(credentials);
            var account = LastPassService.SelectLastPassEntry(credentials);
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
