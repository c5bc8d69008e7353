using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// No security provider: a data source stores its entries as they serialize.
    /// </summary>
    public class NoSecurityProvider : BaseSecurityProvider
    {
        public static string ProviderName => "None";

        public override string Description => "The entries are stored as they are.";

        public override string Name => ProviderName;

        public override string Decrypt(IConnectionDataSource dataSource, Guid connectionID, string value)
        {
            return value;
        }

        public override string Encrypt(IConnectionDataSource dataSource, Connection connection)
        {
            return SerializationManager.SaveObjectToString(connection);
        }

        public override bool Initialize(IConnectionDataSource dataSource, string configuration)
        {
            return true;
        }

        public override bool Initialize(IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult)
        {
            return true;
        }
    }
}
