using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Encrypts each entry with the application's built-in key, salted with the entry's ID.
    /// </summary>
    public class BasicSecurityProvider : BaseSecurityProvider
    {
        public static string ProviderName => "Basic";

        public override string Description => "The entries are encrypted with the application's built-in key.";

        public override string Name => ProviderName;

        public override string Decrypt(IConnectionDataSource dataSource, Guid connectionID, string value)
        {
            if (string.IsNullOrEmpty(value) || IsDecrypted(value))
            {
                return value;
            }

            return EncryptionManager.DecryptWithSalt(value, SharedPasswordSecurityProvider.BasicKey(), connectionID.ToString().ToLower());
        }

        public override string Encrypt(IConnectionDataSource dataSource, Connection connection)
        {
            return EncryptionManager.EncryptWithSalt(SerializationManager.SaveObjectToString(connection), SharedPasswordSecurityProvider.BasicKey(), connection.ID.ToString().ToLower());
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
