namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves to the user name, domain and password that a data entry holds.
    /// </summary>
    public class DataEntryCredentialResolver : CredentialResolver
    {
        public DataEntryCredentialResolver(CredentialsConnection credentials)
            : base(credentials)
        {
        }

        public override bool Execute(CredentialsConnection credentials, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null)
            {
                return false;
            }

            UserName = owner.DataEntry.UserName;
            Domain = owner.DataEntry.Domain;
            Password = owner.DataEntry.Password;
            return true;
        }
    }
}
