using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves to the credentials of the nearest folder above the entry that does not inherit them itself.
    /// </summary>
    public class CredentialInheritedResolver : CredentialResolver
    {
        public CredentialInheritedResolver(CredentialsConnection credentials)
            : base(credentials)
        {
        }

        public override bool Execute(CredentialsConnection credentials, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null)
            {
                return false;
            }

            Connection[] groups = GroupConnectionTypeManager.GetInheritedGroups(owner, true, false);
            for (int index = groups.Length - 1; index > -1; index--)
            {
                Connection group = groups[index];
                if (group == null || group.CredentialConnectionID == Connection.CREDENTIAL_ID_INHERITED)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(group.CredentialConnectionID))
                {
                    return false;
                }

                return SetFrom(CredentialTypeManager.GetCredentialResolved(group, group.CredentialConnectionID, destination, CredentialResolveMode));
            }

            return false;
        }
    }
}
