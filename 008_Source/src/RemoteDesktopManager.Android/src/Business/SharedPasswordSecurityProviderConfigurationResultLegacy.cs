/*
 * Legacy configuration result: keeps the passphrase exactly as given and, on Persist, stores it
 * through SharedPasswordSecurityProviderLegacy.SaveKeyData before running the base persistence.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SharedPasswordSecurityProviderConfigurationResultLegacy : SecurityProviderConfigurationResult
    {
        public SharedPasswordSecurityProviderConfigurationResultLegacy(IConnectionDataSource dataSource, string passphrase, string configuration)
            : base(dataSource, true, configuration)
        {
            this.Passphrase = passphrase;
        }

        public string Passphrase { get; private set; }

        public override void Persist()
        {
            bool success = SharedPasswordSecurityProviderLegacy.SaveKeyData(DataSource, this.Passphrase);
            base.Persist();
        }
    }
}
