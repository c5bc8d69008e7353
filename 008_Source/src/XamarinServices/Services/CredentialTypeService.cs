/*
 * Serves credential-type handling through ICredentialTypeService by passing each call on to
 * CredentialTypeManager. This covers descriptor lookup, resolving an entry to CredentialInfo or a
 * CredentialResolver, preparing credentials on a connection, applying a credential entry to a
 * connection, and building a DataTable of credentials. The class keeps no state. Its two typed
 * Descriptors properties cast the manager's untyped array, so they need that array to be a
 * CredentialResolverConnectionTypeDescriptor array at run time.
 */
using System;
using Core;
using Core.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.ConnectionTypes;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class CredentialTypeService : IBaseConnectionTypeService<CredentialResolverConnectionType, CredentialResolverConnectionTypeDescriptor>, ICredentialTypeService
    {
        public IConnectionTypeDescriptor[] Descriptors { get { return CredentialTypeManager.Descriptors; } }

        public string ServiceName { get { return "Credential Type Service"; } }

        CredentialResolverConnectionTypeDescriptor[] IBaseConnectionTypeService<CredentialResolverConnectionType, CredentialResolverConnectionTypeDescriptor>.Descriptors { get { return (CredentialResolverConnectionTypeDescriptor[])Descriptors; } }
        CredentialResolverConnectionTypeDescriptor[] ICredentialTypeService.Descriptors { get { return (CredentialResolverConnectionTypeDescriptor[])Descriptors; } }

        /// <summary>
        /// Argument order matters: the credential entry comes first, and the connection that
        /// receives it comes second.
        /// </summary>
        public void ApplyCredentialEntry(Connection credential, Connection currentConnection)
        {
            CredentialTypeManager.ApplyCredentialEntry(credential, currentConnection);
        }

        /// <summary>
        /// The connection, the credential entry and the dynamic value and description strings all
        /// pass through as given, and the browse result comes straight from the manager.
        /// </summary>
        public CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credential, string credentialDynamicValue, string credentialDynamicDescription)
        {
            return CredentialTypeManager.BrowseDynamicValue(connection, credential, credentialDynamicValue, credentialDynamicDescription);
        }

        public CredentialResolverConnectionTypeDescriptor Find(Connection connection)
        {
            return CredentialTypeManager.Find(connection);
        }

        public CredentialResolverConnectionTypeDescriptor Find(CredentialResolverConnectionType connectionType, string connectionSubType)
        {
            return CredentialTypeManager.Find(connectionType, connectionSubType);
        }

        /// <summary>
        /// Default is NoPromptNoResolveVariables, and a call through the interface uses the
        /// interface's declared default instead of this one.
        /// </summary>
        public CredentialInfo GetCredentialResolved(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination, CredentialResolveMode credentialResolveMode = CredentialResolveMode.NoPromptNoResolveVariables)
        {
            return CredentialTypeManager.GetCredentialResolved(connection, credentialConnectionID, destination, credentialResolveMode);
        }

        /// <summary>
        /// The group string is handed to the manager together with the connection list, and the
        /// table is built there.
        /// </summary>
        public DataTable GetDataTableCredentialsFromList(System.Collections.Generic.IEnumerable<Connection> connections, string group)
        {
            return CredentialTypeManager.GetDataTableCredentialsFromList(connections, group);
        }

        public string GetTypeID(CredentialResolverConnectionType connectionType, string connectionSubType)
        {
            return CredentialTypeManager.GetTypeID(connectionType, connectionSubType);
        }

        /// <summary>
        /// Hands the private-vault search string, along with the connection, credential ID and
        /// destination, to the manager's PrepareCredentials.
        /// </summary>
        public void PrepareCredentials(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination, string privateVaultSearchString, CredentialResolveMode credentialResolveMode = CredentialResolveMode.NoPromptNoResolveVariables)
        {
            CredentialTypeManager.PrepareCredentials(connection, credentialConnectionID, destination, privateVaultSearchString, CredentialResolveMode.NoPromptNoResolveVariables);
        }

        /// <summary>
        /// Domain-only variant that takes no search string and no resolve mode.
        /// </summary>
        public void PrepareCredentialsDomainOnly(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination)
        {
            CredentialTypeManager.PrepareCredentialsDomainOnly(connection, credentialConnectionID, destination);
        }

        /// <summary>
        /// Returns a CredentialResolver object rather than a finished CredentialInfo, so the caller
        /// works with the resolver itself.
        /// </summary>
        public CredentialResolver ResolveCredentials(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination, CredentialResolveMode credentialResolveMode = CredentialResolveMode.NoPromptNoResolveVariables)
        {
            return CredentialTypeManager.ResolveCredentials(credentialConnection, owner, destination, credentialResolveMode);
        }

        /// <summary>
        /// Shorter overload that calls the same manager method with a null private-vault search
        /// string and the NoPromptNoResolveVariables mode.
        /// </summary>
        public void PrepareCredentials(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination)
        {
            CredentialTypeManager.PrepareCredentials(connection, credentialConnectionID, destination, null, CredentialResolveMode.NoPromptNoResolveVariables);
        }

        public bool SupportCredentialDynamicValue(string credentialConnectionId, bool isPrivateVault = false)
        {
            return CredentialTypeManager.SupportCredentialDynamicValue(credentialConnectionId, false);
        }
    }
}
