using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The credential entry-type catalogue under the names its services call.
    /// </summary>
    internal static partial class CredentialTypeManager
    {
        public static CredentialResolverConnectionTypeDescriptor Find(Connection connection)
        {
            return GetDescriptor(connection);
        }

        public static CredentialResolverConnectionTypeDescriptor Find(CredentialResolverConnectionType connectionType, string connectionSubType)
        {
            return GetDescriptor(connectionType, connectionSubType);
        }

        public static CredentialResolverConnectionTypeDescriptor GetConnectionTypeDescriptor(CredentialResolverConnectionType connectionType, string connectionSubType)
        {
            return GetDescriptor(connectionType, connectionSubType);
        }

        public static string GetTypeID(CredentialResolverConnectionType connectionType, string connectionSubType)
        {
            return GetTypeKey(connectionType, connectionSubType);
        }

        public static void ApplyCredentialEntry(Connection credential, Connection currentConnection)
        {
            SetCredentialSource(credential, currentConnection);
        }

        public static CredentialInfo GetCredentialResolved(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination, CredentialResolveMode credentialResolveMode)
        {
            return ResolveCredentialInfo(connection, credentialConnectionID, destination, credentialResolveMode);
        }

        public static Core.DataTable GetDataTableCredentialsFromList(IEnumerable<Connection> connections, string group)
        {
            return CreateCredentialTable(connections, group);
        }

        public static void PrepareCredentials(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination, string privateVaultSearchString, CredentialResolveMode credentialResolveMode)
        {
            ApplyCredentials(connection, credentialConnectionID, destination, privateVaultSearchString, credentialResolveMode);
        }

        public static void PrepareCredentialsDomainOnly(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination)
        {
            ApplyDomain(connection, credentialConnectionID, destination);
        }

        public static bool SupportCredentialDynamicValue(string credentialConnectionId, bool isPrivateVault)
        {
            return SupportsDynamicValue(credentialConnectionId, isPrivateVault);
        }

        public static CredentialResolver Resolve(CredentialsConnection credentials, Connection owner, CredentialRepositoryDestination destination, CredentialResolveMode resolveMode)
        {
            return ResolveCredentials(credentials, owner, destination, resolveMode);
        }

        public static CredentialResolver ResolveBySelf(CredentialsConnection credentials)
        {
            return CreateResolver(credentials);
        }
    }
}
