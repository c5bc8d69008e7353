using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A security provider: encrypts a data source's entries after it has been configured and initialized.
    /// </summary>
    public abstract class BaseSecurityProvider : ISecurityProvider
    {
        public abstract string Description { get; }

        public abstract string Name { get; }

        public virtual bool NeedConfiguration => false;

        public abstract SecurityProviderConfigurationResult Configure(IConnectionDataSource dataSource);

        public abstract string Decrypt(IConnectionDataSource dataSource, Guid connectionID, string value);

        public abstract string Encrypt(IConnectionDataSource dataSource, Connection connection);

        public abstract bool Initialize(IConnectionDataSource dataSource, string configuration);

        public abstract bool Initialize(IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult);

        /// <summary>
        /// Stored entries that are not encrypted are the serialized entry itself.
        /// </summary>
        protected static bool IsDecrypted(string value)
        {
            return value.TrimStart().StartsWith("<", StringComparison.Ordinal);
        }

        string ISecurityProvider.Encrypt(BaseConnectionDataSource dataSource, Connection connection)
        {
            return Encrypt(dataSource, connection);
        }
    }
}
