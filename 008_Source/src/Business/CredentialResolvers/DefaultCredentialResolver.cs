namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Reads the user name, domain and password that the credentials hold themselves.
    /// </summary>
    public class DefaultCredentialResolver : CredentialResolver
    {
        public DefaultCredentialResolver(CredentialsConnection credentials)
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

            UserName = credentials.UserName;
            Domain = credentials.Domain;
            Password = credentials.Password;
            return true;
        }
    }
}
