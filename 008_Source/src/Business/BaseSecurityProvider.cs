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

        /// <summary>
        /// Asks what the provider needs to protect the data source; a provider that needs nothing has no configuration.
        /// </summary>
        public virtual SecurityProviderConfigurationResult Configure(IConnectionDataSource dataSource)
        {
            return null;
        }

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

        public virtual ISecurityProvider Clone()
        {
            return (ISecurityProvider)MemberwiseClone();
        }

        /// <summary>
        /// The user name the log keeps for an entry.
        /// </summary>
        public virtual string GetConnectionUserName(Connection connection, bool decrypt)
        {
            return connection?.GenericUserName;
        }

        string ISecurityProvider.Encrypt(BaseConnectionDataSource dataSource, Connection connection)
        {
            return Encrypt(dataSource, connection);
        }
    }
}
