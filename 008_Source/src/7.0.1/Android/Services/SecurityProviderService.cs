/*
 * Forwards provider lookups to SecurityProviderManager and runs the passphrase dialogs for the
 * shared-password providers, both current and legacy. Each of the four Configure methods opens
 * Kernel.UIService.ShowUserLogin and stops on a null result or a cancel. The two non-client
 * methods build a configuration, serialize it through SerializationManager and wrap it with the
 * password in a result object. The two client methods check the typed password against an existing
 * configuration and only then optionally persist it. Only the legacy client method writes into the
 * provider.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public class SecurityProviderService : ISecurityProviderService
    {
        /// <summary>
        /// Provider and Providers are read from the manager on each access; nothing is cached in
        /// this class.
        /// </summary>
        public Business.ISecurityProvider Provider
        {
            get
            {
                return RemoteDesktopManager.Managers.SecurityProviderManager.Provider;
            }
        }

        public Business.ISecurityProvider[] Providers
        {
            get
            {
                return RemoteDesktopManager.Managers.SecurityProviderManager.Providers;
            }
        }

        public string ServiceName
        {
            get
            {
                return "SecurityProviderService";
            }
        }

        /// <summary>
        /// Asks for a new shared passphrase and makes the configuration that protects the data source with it.
        /// </summary>
        public Business.SecurityProviderConfigurationResult ConfigureSharedPasswordProvider(Business.SharedPasswordSecurityProvider provider, Business.DataSources.IConnectionDataSource dataSource)
        {
            // All three arguments to the login dialog are null; only the returned Password and
            // Cancel are used below.
            var login = Kernel.UIService.ShowUserLogin(null, null, null);
            // A null result, a cancel or an empty password all yield null, so callers must treat
            // null as no configuration made. Past this point the password is never empty.
            if (login == null || login.Cancel || string.IsNullOrEmpty(login.Password))
            {
                return null;
            }

            // The configuration is built from the typed password and serialized. The result
            // carries the data source, the password and that serialized text, and this method
            // returns it without persisting anything.
            var configuration = new Business.SharedPasswordSecurityProviderConfiguration(login.Password);
            return new Business.SharedPasswordSecurityProviderConfigurationResult(dataSource, login.Password, RemoteDesktopManager.Managers.SerializationManager.SaveObjectToString(configuration));
        }

        /// <summary>
        /// Asks for the shared passphrase of a protected data source; a right one opens the provider and, if asked, is kept for next time.
        /// </summary>
        public bool ConfigureClientSharedPasswordProvider(Business.SharedPasswordSecurityProvider provider, Business.DataSources.IConnectionDataSource dataSource, Business.SharedPasswordSecurityProviderConfiguration configuration, bool persist)
        {
            var login = Kernel.UIService.ShowUserLogin(null, null, null);
            if (login == null || login.Cancel || string.IsNullOrEmpty(login.Password))
            {
                return false;
            }

            // The result is built before the check so that its Passphrase can be turned into a
            // SecureString for Validate. It also carries the configuration's IsRegistry flag,
            // which the result in ConfigureSharedPasswordProvider does not.
            var result = new Business.SharedPasswordSecurityProviderConfigurationResult(dataSource, login.Password, RemoteDesktopManager.Managers.SerializationManager.SaveObjectToString(configuration), configuration.IsRegistry);
            if (!provider.Validate(configuration, Utils.StringUtils.ToSecureString(result.Passphrase), true))
            {
                return false;
            }

            // Persisting happens only after Validate succeeded, so a rejected password is never
            // stored. With persist false, this method saves nothing even on success.
            if (persist)
            {
                result.Persist();
            }

            return true;
        }

        /// <summary>
        /// Returns the data sources directory from FileManager.
        /// </summary>
        public string GetConfigurationPath(Business.DataSources.IConnectionDataSource dataSource)
        {
            return RemoteDesktopManager.Managers.FileManager.GetDataSourcesDirectory();
        }

        /// <summary>
        /// Asks for a new shared passphrase and stamps the legacy configuration with it.
        /// </summary>
        public Business.SecurityProviderConfigurationResult ConfigureSharedPasswordProviderLegacy(Business.SharedPasswordSecurityProviderLegacy provider, Business.DataSources.IConnectionDataSource dataSource)
        {
            var login = Kernel.UIService.ShowUserLogin(null, null, null);
            if (login == null || login.Cancel || string.IsNullOrEmpty(login.Password))
            {
                return null;
            }

            // The stamp is a fixed text encrypted with the prepared passphrase and a fixed salt.
            // ConfigureClientSharedPasswordProviderLegacy later checks a typed password against
            // this stamp through Validate.
            var stamp = Kernel.EncryptionService.EncryptWithSalt("STAMP_PLACEHOLDER", Utils.StringUtils.FromSecureString(Business.SharedPasswordSecurityProviderLegacy.PreparePassphrase(login.Password)), System.Guid.Empty.ToString());
            var configuration = new Business.SharedPasswordSecurityProviderConfigurationLegacy(stamp);
            return new Business.SharedPasswordSecurityProviderConfigurationResultLegacy(dataSource, login.Password, RemoteDesktopManager.Managers.SerializationManager.SaveObjectToString(configuration));
        }

        /// <summary>
        /// Asks for the shared passphrase of a data source under the legacy provider; a right one is kept for the provider.
        /// </summary>
        public bool ConfigureClientSharedPasswordProviderLegacy(Business.SharedPasswordSecurityProviderLegacy provider, Business.DataSources.IConnectionDataSource dataSource, Business.SharedPasswordSecurityProviderConfigurationLegacy configuration, bool persist)
        {
            var login = Kernel.UIService.ShowUserLogin(null, null, null);
            // There is no separate empty-password test here. Every typed value goes through
            // PreparePassphrase and Validate, and any failure returns false with the provider left
            // unchanged.
            if (login == null || login.Cancel || !Business.SharedPasswordSecurityProviderLegacy.Validate(configuration.PassphraseStamp, Business.SharedPasswordSecurityProviderLegacy.PreparePassphrase(login.Password)))
            {
                return false;
            }

            // PreparePassphrase runs again on the same password, so the provider holds the
            // prepared form rather than the raw text. This assignment happens whether or not
            // persist is set.
            provider.Passphrase = Business.SharedPasswordSecurityProviderLegacy.PreparePassphrase(login.Password);
            if (persist)
            {
                // The persisted result gets the typed password and the existing configuration
                // reserialized; no new stamp is made.
                new Business.SharedPasswordSecurityProviderConfigurationResultLegacy(dataSource, login.Password, RemoteDesktopManager.Managers.SerializationManager.SaveObjectToString(configuration)).Persist();
            }

            return true;
        }
    }
}
