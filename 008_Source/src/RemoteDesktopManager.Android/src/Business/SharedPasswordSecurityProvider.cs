/*
 * Encrypts and decrypts each connection of a data source with its own key, derived from a cached
 * master key using the connection ID as salt. Initialize first clears the cache. It then gets a
 * passphrase, either from the data source's .sharedKey file or from a configuration result.
 * Validate uses that passphrase to unwrap the encrypted master key stored in the configuration,
 * checks it against the stored checksum and caches it. Encrypt and Decrypt depend on that cached
 * Masterkey, so a successful Validate must come first. Static helpers write the key file and
 * rewrite it in place.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using static Daldevel.RemoteDesktopManager.Kernel;
using System;
using System.Text;
using System.Timers;
using Timer = System.Timers.Timer;
using System.IO;
using System.Xml.Serialization;
using System.Security;
using System.Security.Cryptography;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SharedPasswordSecurityProvider : BaseSecurityProvider
    {
        /// <summary>
        /// Guards the second check and the file read in EnsurePassphraseLoaded, so concurrent
        /// callers fill Passphrase once from the key file.
        /// </summary>
        private readonly object _lockKey = new object();

        /// <summary>
        /// Encrypt and Decrypt both pass this to DeriveKey, so they produce matching connection
        /// keys only while it stays the same.
        /// </summary>
        private const int CONNECTION_KEY_DERIVATION_PARAMETER = 1;

        #region Property

        public static string ProviderName => ("SharedPassword");

        public SecureString AlwaysPromptForPassphrase { get; set; }

        public override string Description => UIResources.lblHelp_SharedPasswordSecurityProvider;

        public override string Name => ProviderName;

        public override bool NeedConfiguration => true;

        /// <summary>
        /// Cached passphrase in the form Validate expects: base64 text that Validate decodes back
        /// into key bytes. It is null after clearCache until EnsurePassphraseLoaded fills it.
        /// </summary>
        public SecureString Passphrase { get; set; }

        private bool IsRegistry { get; set; }

        /// <summary>
        /// Master key unwrapped by Validate. It is set only after its checksum matches and is
        /// cleared by clearCache. Encrypt and Decrypt derive every connection key from it.
        /// </summary>
        private byte[] Masterkey { get; set; }

        #endregion Property


        public SharedPasswordSecurityProvider()
        {
        }

        /// <summary>
        /// Constant key string passed to DecryptBasic when ReencryptKeyFile reads the key file's
        /// EncryptedKey.
        /// </summary>
        public static string BasicKey()
        {
            var key = @"cf86b181a06fc5308ea11ed4e9321eddc04d1cral2bgfi8733aa241b633fed653";
            return key;
        }


        /// <summary>
        /// Reads the data source's key file, decrypts EncryptedKey with BasicKey, and saves a fresh
        /// KeyData built from the result to the same path. The data source ID is passed to the
        /// save. It returns without writing when the file is absent, EncryptedKey is null, or
        /// loading or decrypting throws.
        /// </summary>
        public static void ReencryptKeyFile(IConnectionDataSource ds, bool oldApplicationPasswordEncrypt)
        {
            var guid = ds.ID.ToString();
            string keyPath = GetSharedPasswordKeyPath(ds);

            // An empty path from GetSharedPasswordKeyPath also ends here, since File.Exists
            // returns false for an empty string.
            if (!File.Exists(keyPath))
            {
                return;
            }

            string pass;

            try
            {
                var data = (KeyData) BusinessManager.EncryptionService.LoadObjectFromEncryptedFile<KeyData>(keyPath, false);

                if (data.EncryptedKey == null)
                {
                    return;
                }

                pass = Kernel.EncryptionService.DecryptBasic(data.EncryptedKey, BasicKey());
            }
            catch
            {
                return;
            }

            KeyData outdata = new KeyData(pass);
            BusinessManager.EncryptionService.SaveObjectToEncryptedFile(keyPath, outdata, ds.ID.ToString(), false);
        }

        /// <summary>
        /// Writes the passphrase into the data source's key file and returns true. It returns false
        /// without writing when no configuration path exists. ConfigurationResult.Persist passes
        /// the base64 derived form, which EnsurePassphraseLoaded later reads back.
        /// </summary>
        public static bool SaveKeyData(IConnectionDataSource dataSource, string passphrase, bool isRegistry = false)
        {
            string path = GetSharedPasswordKeyPath(dataSource);
            if (String.IsNullOrEmpty(path))
                return false;

            KeyData data = new KeyData(passphrase);
            BusinessManager.EncryptionService.SaveObjectToEncryptedFile(path, data, dataSource.ID.ToString(), false);
            return true;
        }

        public override SecurityProviderConfigurationResult Configure(IConnectionDataSource dataSource)
        {
            return BusinessManager.SecurityProviderService.ConfigureSharedPasswordProvider(this, dataSource);
        }

        /// <summary>
        /// Reverses Encrypt by deriving the same key from Masterkey and the connection ID. The
        /// input comes back unchanged when it is empty, when IsDecrypted accepts it, or when
        /// derivation or decryption throws, so a wrong key never raises an exception to callers.
        /// </summary>
        public override string Decrypt(IConnectionDataSource dataSource, Guid connectionID, string value)
        {
            if (String.IsNullOrEmpty(value))
                return value;

            if (IsDecrypted(value))
                return value;
            try
            {
                // Guid.ToString() gives the 36-character hyphenated form, so the salt is always 36
                // UTF-8 bytes; Encrypt must build it identically.
                var salt = Encoding.UTF8.GetBytes(connectionID.ToString());
                var key = AdvancedEncryptionManager.DeriveKey(Masterkey, salt, CONNECTION_KEY_DERIVATION_PARAMETER);
                return Encoding.UTF8.GetString(AdvancedEncryptionManager.FastDecrypt(value, key));
            }
            catch
            {
                return value;
            }
        }

        /// <summary>
        /// Serializes the whole connection, encrypts it with a key derived from Masterkey and the
        /// connection ID, and returns base64. There is no fallback here, so Masterkey must already
        /// be set by Validate.
        /// </summary>
        public override string Encrypt(IConnectionDataSource dataSource, Connection connection)
        {
            string serializedConnection = SerializationManager.SaveObjectToString(connection);

            var salt = Encoding.UTF8.GetBytes(connection.ID.ToString());
            var key = AdvancedEncryptionManager.DeriveKey(Masterkey, salt, CONNECTION_KEY_DERIVATION_PARAMETER);
            return Convert.ToBase64String(AdvancedEncryptionManager.FastEncrypt(serializedConnection, key));
        }

        public override bool Initialize(IConnectionDataSource dataSource, string configuration)
        {
            // Clearing first matters because Validate returns true at once whenever a Masterkey is
            // cached. A key left over from an earlier configuration would otherwise be accepted
            // without checking.
            clearCache();
            if (String.IsNullOrEmpty(configuration))
                return false;

            var config = SerializationManager.LoadObjectFromString<SharedPasswordSecurityProviderConfiguration>(configuration, false);

            IsRegistry = config.IsRegistry;

            // Null when no key file can be read. Validate then returns false and control passes to
            // ConfigureClientSharedPasswordProvider, whose answer becomes the result.
            Passphrase = EnsurePassphraseLoaded(dataSource);

            if (Validate(config, Passphrase))
                return true;

            return BusinessManager.SecurityProviderService.ConfigureClientSharedPasswordProvider(this, dataSource, config, true);
        }

        /// <summary>
        /// Validates the passphrase carried by the configuration result; on success only Masterkey
        /// is cached, and the Passphrase property stays null.
        /// </summary>
        public override bool Initialize(IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult)
        {
            clearCache();

            var result = configurationResult as SharedPasswordSecurityProviderConfigurationResult;
            if (String.IsNullOrEmpty(configurationResult.Configuration))
                return false;

            SharedPasswordSecurityProviderConfiguration config = SerializationManager.LoadObjectFromString<SharedPasswordSecurityProviderConfiguration>(configurationResult.Configuration, false);

            IsRegistry = config.IsRegistry;

            return Validate(config, result.Passphrase.ToSecureString());
        }

        /// <summary>
        /// Unless forced, returns true at once when a master key is cached. Otherwise it
        /// base64-decodes the passphrase and derives a lock key with MasterkeySalt (parameter 132).
        /// It uses that key to decrypt EncryptedMasterkey, returning false on any exception such as
        /// bad base64 or a failed decryption. It then confirms the candidate against the checksum.
        /// This reverses the steps of the SharedPasswordSecurityProviderConfiguration constructor.
        /// </summary>
        public bool Validate(SharedPasswordSecurityProviderConfiguration config, SecureString passphrase, bool forceValidation = false)
        {
            if (passphrase == null)
                return false;

            if (Masterkey != null && !forceValidation)
            {
                return true;
            }

            byte[] masterkey;
            try {
                var lock_key_derivation = AdvancedEncryptionManager.DeriveKey(Convert.FromBase64String(passphrase.FromSecureString()), Convert.FromBase64String(config.MasterkeySalt), 132);
                masterkey = AdvancedEncryptionManager.FastDecrypt(Convert.FromBase64String(config.EncryptedMasterkey), lock_key_derivation);
            } catch {
                return false;
            }

            // The checksum is what confirms the passphrase: only the master key the configuration
            // was built from reproduces MasterkeyChecksum with ChecksumSalt. On mismatch the
            // cached Masterkey is left untouched.
            var actualChecksumDerivation = AdvancedEncryptionManager.DeriveKey(masterkey, Convert.FromBase64String(config.ChecksumSalt), 132);
            var actualChecksum = Convert.ToBase64String(actualChecksumDerivation);
            if (actualChecksum != config.MasterkeyChecksum) {
                return false;
            }
            Masterkey = masterkey;
            return true;
        }


        #region Private method

        /// <summary>
        /// Builds "&lt;configuration path&gt;/&lt;data source ID&gt;.sharedKey", or returns an
        /// empty string when there is no configuration path; callers treat empty as "no key file".
        /// </summary>
        private static string GetSharedPasswordKeyPath(IConnectionDataSource ds)
        {
            string configurationPath = BusinessManager.SecurityProviderService.GetConfigurationPath(ds);
            if (String.IsNullOrEmpty(configurationPath))
                return String.Empty;

            return Path.Combine(configurationPath, ds.ID + ".sharedKey");
        }

        /// <summary>
        /// Returns the cached passphrase, or loads it from the key file under _lockKey; the second
        /// check inside the lock stops a thread that waited from reading the file again. Passphrase
        /// is assigned only on a successful load; a missing path or file, null data, or an
        /// exception (logged at debug level) all return null.
        /// </summary>
        private SecureString EnsurePassphraseLoaded(IConnectionDataSource dataSource)
        {
            if (!Passphrase.IsNullOrEmpty())
            {
                return Passphrase;
            }

            lock (_lockKey)
            {
                if (!Passphrase.IsNullOrEmpty())
                {
                    return Passphrase;
                }

                string path = GetSharedPasswordKeyPath(dataSource);
                if (String.IsNullOrEmpty(path) || !File.Exists(path))
                    return null;

                try
                {
                    KeyData data = (KeyData) BusinessManager.EncryptionService.LoadObjectFromEncryptedFile<KeyData>(path, false);

                    if (data != null)
                    {
                        Passphrase = data.Key.ToSecureString();
                        return Passphrase;
                    }

                    return null;
                }
                catch (Exception ex)
                {
                    BusinessManager.LogService.LogDebug(ex);
                    return null;
                }
            }
        }

        #endregion Private method

        #region Cache
        /// <summary>
        /// Drops both cached secrets, so the next Validate must derive the master key again from a
        /// passphrase.
        /// </summary>
        private void clearCache()
        {
            Passphrase = null;
            Masterkey = null;
        }
        #endregion Cache
    }
}
