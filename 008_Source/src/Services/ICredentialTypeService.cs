using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The credential entry-type catalogue and the resolution of an entry's credentials.
    /// </summary>
    public interface ICredentialTypeService : IBaseConnectionTypeService<CredentialResolverConnectionType, CredentialResolverConnectionTypeDescriptor>
    {
        new CredentialResolverConnectionTypeDescriptor[] Descriptors { get; }

        void ApplyCredentialEntry(Connection credential, Connection currentConnection);

        CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credential, string credentialDynamicValue, string credentialDynamicDescription);

        CredentialResolverConnectionTypeDescriptor Find(Connection connection);

        CredentialInfo GetCredentialResolved(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination, CredentialResolveMode credentialResolveMode = CredentialResolveMode.NoPromptNoResolveVariables);

        Core.DataTable GetDataTableCredentialsFromList(IEnumerable<Connection> connections, string group);

        string GetTypeID(CredentialResolverConnectionType connectionType, string connectionSubType);

        void PrepareCredentials(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination);

        void PrepareCredentials(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination, string privateVaultSearchString, CredentialResolveMode credentialResolveMode = CredentialResolveMode.NoPromptNoResolveVariables);

        void PrepareCredentialsDomainOnly(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination);

        CredentialResolver ResolveCredentials(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination, CredentialResolveMode credentialResolveMode = CredentialResolveMode.NoPromptNoResolveVariables);

        bool SupportCredentialDynamicValue(string credentialConnectionId, bool isPrivateVault = false);
    }
}
