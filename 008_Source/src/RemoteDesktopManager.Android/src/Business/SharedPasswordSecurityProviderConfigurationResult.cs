/*
 * Configuration result for the shared-password provider. It carries the passphrase in the base64
 * form that the provider reads, and Persist writes that form to the key file before the base
 * persistence runs.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SharedPasswordSecurityProviderConfigurationResult : SecurityProviderConfigurationResult
    {
        public SharedPasswordSecurityProviderConfigurationResult(IConnectionDataSource dataSource, string passphrase, string configuration, bool isRegistry = false)
            : base(dataSource, true, configuration)
        {
            // Stores the base64 of DerivePasswordWithoutSalt output, the same bytes the
            // configuration encrypted the master key with. Validate base64-decodes this value, so
            // a plain passphrase would not validate.
            this.Passphrase = Convert.ToBase64String(AdvancedEncryptionManager.DerivePasswordWithoutSalt(passphrase));
            this.IsRegistry = isRegistry;
        }

        public bool IsRegistry { get; private set; }

        public string Passphrase { get; private set; }

        public override void Persist()
        {
            // The base persistence runs whether or not SaveKeyData found a path to write.
            bool success = SharedPasswordSecurityProvider.SaveKeyData(DataSource, this.Passphrase, IsRegistry);
            base.Persist();
        }
    }
}
