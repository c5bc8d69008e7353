using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves to the user name and password of the Sticky Password account that the credential entry names.
    /// </summary>
    public class StickyPasswordCredentialResolver : CredentialResolver
    {
        public StickyPasswordCredentialResolver(CredentialsConnection credentials)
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

            if (!StickyPasswordService.Initialize(credentials.StickyPasswordAccountName, credentials.StickyPasswordPassword))
            {
                return false;
            }

            var selected = UIService.ShowSelectStickyPasswordEntry(credentials);
            var account = !selected.Canceled && long.TryParse(selected.UuId, out long id) ? StickyPasswordService.GetAccount(id) : null;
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
