using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves to the personal credentials of the current user.
    /// </summary>
    public class CredentialMyPersonalCredentialResolver : CredentialResolver
    {
        public CredentialMyPersonalCredentialResolver(CredentialsConnection credentials)
            : base(credentials)
        {
        }

        public override bool Execute(CredentialsConnection credentials, Connection owner, CredentialRepositoryDestination destination)
        {
            Connection personal = TemplateManager.CreateMyPersonalCredentials(false);
            if (personal == null)
            {
                return false;
            }

            UserName = personal.Credentials.UserName;
            Domain = personal.Credentials.Domain;
            Password = personal.Credentials.Password;
            return true;
        }
    }
}
