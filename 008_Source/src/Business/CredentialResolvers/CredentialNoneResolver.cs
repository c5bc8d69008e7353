namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves to no credentials.
    /// </summary>
    public class CredentialNoneResolver : CredentialResolver
    {
        public CredentialNoneResolver(CredentialsConnection credentials)
            : base(credentials)
        {
        }

        public override bool Execute(CredentialsConnection credentials, Connection owner, CredentialRepositoryDestination destination)
        {
            UserName = string.Empty;
            Domain = string.Empty;
            Password = string.Empty;
            return true;
        }
    }
}
