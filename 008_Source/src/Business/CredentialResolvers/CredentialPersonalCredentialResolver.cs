using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves to the credentials of the private-vault entry that the owner points to.
    /// </summary>
    public class CredentialPersonalCredentialResolver : CredentialResolver
    {
        public CredentialPersonalCredentialResolver(CredentialsConnection credentials)
            : base(credentials)
        {
        }

        public override bool Execute(CredentialsConnection credentials, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null)
            {
                return false;
            }

            Connection personal = PrivateConnectionManager.FindConnection(destination == CredentialRepositoryDestination.VPN ? owner.VPN.PersonalConnectionID : owner.PersonalConnectionID);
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
