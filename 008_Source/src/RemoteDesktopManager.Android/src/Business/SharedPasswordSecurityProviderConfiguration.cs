/*
 * Builds the stored configuration for the shared-password provider from a passphrase. It generates
 * a random master key and two random salts, encrypts the master key under a key derived from the
 * passphrase, and keeps a checksum of the master key. Every value is stored as base64, ready for
 * SharedPasswordSecurityProvider.Validate to reverse.
 */
using System;
using System.Xml.Serialization;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SharedPasswordSecurityProviderConfiguration
    {
        /// <summary>
        /// Byte length of the master key and of each salt.
        /// </summary>
        private const int ENCRYPTED_SECRET_KEY_SIZE_BYTES = 32;

        public SharedPasswordSecurityProviderConfiguration()
        {
        }

        public SharedPasswordSecurityProviderConfiguration(string passphrase, bool isRegistry = false)
        {
            this.IsRegistry = isRegistry;

			var masterkey = AdvancedEncryptionManager.GenerateRandomKey(ENCRYPTED_SECRET_KEY_SIZE_BYTES);
			var saltForEncryptedMasterKey = AdvancedEncryptionManager.GenerateRandomKey(ENCRYPTED_SECRET_KEY_SIZE_BYTES);
			var saltForMasterKeyChecksum = AdvancedEncryptionManager.GenerateRandomKey(ENCRYPTED_SECRET_KEY_SIZE_BYTES);

			// DerivePasswordWithoutSalt gives the same bytes that the configuration result stores
			// as base64, which Validate decodes again. Parameter 132 must match Validate.
			var encryptionKey = AdvancedEncryptionManager.DeriveKey(AdvancedEncryptionManager.DerivePasswordWithoutSalt(passphrase), saltForEncryptedMasterKey, 132);
			this.EncryptedMasterkey = Convert.ToBase64String(AdvancedEncryptionManager.FastEncrypt(masterkey, encryptionKey));
            // The checksum comes from the master key, not the passphrase, so Validate can confirm
            // the unwrapped key itself.
            this.MasterkeyChecksum = Convert.ToBase64String(AdvancedEncryptionManager.DeriveKey(masterkey, saltForMasterKeyChecksum, 132));
			this.MasterkeySalt = Convert.ToBase64String(saltForEncryptedMasterKey);
			this.ChecksumSalt = Convert.ToBase64String(saltForMasterKeyChecksum);
        }

        public string ChecksumSalt { get; set; }

        public string EncryptedMasterkey { get; set; }

        public bool IsRegistry { get; set; }

        public string MasterkeyChecksum { get; set; }

        public string MasterkeySalt { get; set; }
    }
}
