using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Applies the credentials that an entry names (a credential entry, the folder's, its own, my personal
    /// credentials...) to the entry, as the credential resolution works them out.
    /// </summary>
    public static class CredentialManager
    {
        public static IConnectionTypeDescriptor[] Descriptors => CredentialTypeManager.Descriptors;

        public static void ApplyCredential(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination, string privateVaultSearchString, CredentialResolveMode resolveMode)
        {
            CredentialTypeManager.ApplyCredentials(connection, credentialConnectionID, destination, privateVaultSearchString, resolveMode);
        }
    }
}
