using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Turns an entry into the text a data source stores, and back.
    /// </summary>
    public interface ISecurityProvider
    {
        string Name { get; }

        string Encrypt(BaseConnectionDataSource dataSource, Connection connection);

        string Decrypt(IConnectionDataSource dataSource, Guid connectionID, string data);

        bool Initialize(IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult);

        bool Initialize(IConnectionDataSource dataSource, string configuration);

        ISecurityProvider Clone();

        string GetConnectionUserName(Connection connection, bool decrypt);
    }
}
