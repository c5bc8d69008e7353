using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Encrypts the entries of a data source; the default provider adds nothing to the data source's own encryption.
    /// </summary>
    public class SecurityProvider : ISecurityProvider
    {
        public string Name => "Default";

        public string Encrypt(BaseConnectionDataSource dataSource, Connection connection)
        {
            return SerializationManager.SaveObjectToString(connection);
        }

        public string Decrypt(IConnectionDataSource dataSource, Guid connectionID, string data)
        {
            return data;
        }

        public bool Initialize(BaseConnectionDataSource dataSource, string settings)
        {
            return true;
        }

        public string GetConnectionUserName(Connection connection, bool decrypt)
        {
            return connection?.HostUserName;
        }

        public bool Initialize(IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult)
        {
            return true;
        }
    }
}
