using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves to the credentials of the folder that holds the entry.
    /// </summary>
    public class CredentialParentResolver : CredentialResolver
    {
        public CredentialParentResolver(CredentialsConnection credentials)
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
            Connection parent = groups.Length == 0 ? null : groups[groups.Length - 1];
            if (parent == null || string.IsNullOrEmpty(parent.CredentialConnectionID))
            {
                return false;
            }

            return SetFrom(CredentialTypeManager.GetCredentialResolved(parent, parent.CredentialConnectionID, destination, CredentialResolveMode));
        }
    }
}
