using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Applies the credentials of a credential entry to the entry that links to it.
    /// </summary>
    public static class CredentialManager
    {
        public static IConnectionTypeDescriptor[] Descriptors => CredentialTypeManager.Descriptors;

        public static void ApplyCredential(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination, string privateVaultSearchString, CredentialResolveMode resolveMode)
        {
            Guid id;
            if (string.IsNullOrEmpty(credentialConnectionID) || !Guid.TryParse(credentialConnectionID, out id))
            {
                return;
            }

            var credential = ConnectionManager.FindConnection(id);
            if (credential == null || credential == connection)
            {
                return;
            }

            connection.HostUserName = credential.HostUserName;
            connection.HostPassword = credential.HostPassword;
            connection.HostDomain = credential.HostDomain;
        }
    }
}
