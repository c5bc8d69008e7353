/*
 * Legacy shared-password provider that encrypts each connection with EncryptWithSalt, using a
 * prepared passphrase as key and the connection ID as salt, with no master key. The plain
 * passphrase is kept in the data source's .sharedKey file. On loading it goes through
 * PreparePassphrase and is cached, and that prepared value both builds and checks the
 * configuration stamp. Unlike the newer provider, Encrypt and Decrypt load the passphrase on
 * demand instead of relying on Initialize. The nested KeyData reads both the older plain
 * Passphrase element and the newer basic-encrypted SafePassphraseData.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using static Daldevel.RemoteDesktopManager.Kernel;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Security;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class SharedPasswordSecurityProviderLegacy : BaseSecurityProvider
	{
		/// <summary>
		/// Serializes the key-file load in EnsurePassphraseLoaded.
		/// </summary>
		private readonly object _lockKey = new object();

		#region Property

		public static string ProviderName => ("LEGACY_PROVIDER_NAME");

		public SecureString AlwaysPromptForPassphrase { get; set; }

		public override string Description => UIResources.lblHelp_SharedPasswordSecurityProvider;

		public override string Name => ProviderName;

		public override bool NeedConfiguration => true;

		/// <summary>
		/// Holds the prepared passphrase (PreparePassphrase output), not the text the user typed.
		/// </summary>
		public SecureString Passphrase { get; set; }

		#endregion Property

		public SharedPasswordSecurityProviderLegacy()
		{
		}

		/// <summary>
		/// Encrypts the constant stamp text with the prepared passphrase, salted with the
		/// Guid.Empty string; Validate decrypts with the same salt and compares against the same
		/// text.
		/// </summary>
		public static string CreateStamp(string plainKey)
		{
			var encryptionService = BusinessManager.EncryptionService;
			string stamp = "STAMP_PLACEHOLDER";
			string passphrase = PreparePassphrase(plainKey).FromSecureString();
			return encryptionService.EncryptWithSalt(stamp, passphrase, Guid.Empty.ToString());
		}

		/// <summary>
		/// CreateStamp and EnsurePassphraseLoaded both pass plain passphrases through this, so
		/// stamps and connection keys are built from the same transformed value.
		/// </summary>
		public static SecureString PreparePassphrase(string plainKey)
		{
			return BusinessManager.EncryptionService.EncryptBasic(plainKey, BasicKey()).ToSecureString();
		}

		/// <summary>
		/// Stores the plain passphrase; the PassphraseData setter encrypts it into
		/// SafePassphraseData before the file is written. Returns false when there is no
		/// configuration path.
		/// </summary>
		public static bool SaveKeyData(IConnectionDataSource dataSource, string passphrase)
		{
			string path = GetSharedPasswordKeyPath(dataSource);
			if (String.IsNullOrEmpty(path))
				return false;

			KeyData data = new KeyData();
			data.PassphraseData = passphrase;
			BusinessManager.EncryptionService.SaveObjectToEncryptedFile(path, data, dataSource.ID.ToString(), false);
			return true;
		}

		/// <summary>
		/// True only when the stamp decrypts to the constant stamp text; false for an empty stamp,
		/// an empty passphrase, or any exception.
		/// </summary>
		public static bool Validate(string passphraseStamp, SecureString passphrase)
		{
			if (String.IsNullOrEmpty(passphraseStamp) || passphrase.IsNullOrEmpty())
				return false;

			try
			{
				var encryptionService = BusinessManager.EncryptionService;
				return encryptionService.DecryptWithSalt(passphraseStamp, passphrase.FromSecureString(), Guid.Empty.ToString()) == "STAMP_PLACEHOLDER";
			}
			catch
			{
				return false;
			}
		}

		public override SecurityProviderConfigurationResult Configure(IConnectionDataSource dataSource)
		{
			return BusinessManager.SecurityProviderService.ConfigureSharedPasswordProviderLegacy(this, dataSource);
		}

		/// <summary>
		/// Returns the value unchanged when empty, already decrypted, or when loading the
		/// passphrase or decrypting throws.
		/// </summary>
		public override string Decrypt(IConnectionDataSource dataSource, Guid connectionID, string value)
		{
			if (String.IsNullOrEmpty(value))
				return value;

			if (IsDecrypted(value))
				return value;

			try
			{
				return BusinessManager.EncryptionService.DecryptWithSalt(value, EnsurePassphraseLoaded(dataSource).FromSecureString(), connectionID.ToString());
			}
			catch
			{
				return value;
			}
		}

		/// <summary>
		/// Unlike Decrypt, nothing here catches failures, so a missing passphrase or failed
		/// encryption reaches the caller.
		/// </summary>
		public override string Encrypt(IConnectionDataSource dataSource, Connection connection)
		{
			string serializedConnection = SerializationManager.SaveObjectToString(connection);
			return BusinessManager.EncryptionService.EncryptWithSalt(serializedConnection, EnsurePassphraseLoaded(dataSource).FromSecureString(), connection.ID.ToString());
		}

		/// <summary>
		/// Clears the cached passphrase, reloads it from the key file, and checks it against the
		/// stamp. If that check fails, ConfigureClientSharedPasswordProvider Legacy runs and its
		/// answer is returned. An empty configuration returns false before any load.
		/// </summary>
		public override bool Initialize(IConnectionDataSource dataSource, string configuration)
		{
			clearCache();
			if (String.IsNullOrEmpty(configuration))
				return false;

			var passphrase = EnsurePassphraseLoaded(dataSource);
			var config = SerializationManager.LoadObjectFromString<SharedPasswordSecurityProviderConfigurationLegacy>(configuration, false);

			if (Validate(config.PassphraseStamp, passphrase))
				return true;

			return BusinessManager.SecurityProviderService.ConfigureClientSharedPasswordProviderLegacy(this, dataSource, config, true);
		}

		/// <summary>
		/// Ignores the result and does not clear the cache; it succeeds only if a passphrase is
		/// already cached.
		/// </summary>
		public override bool Initialize(IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult)
		{
			return !Passphrase.IsNullOrEmpty();
		}

		#region Private method

		/// <summary>
		/// Same "&lt;data source ID&gt;.sharedKey" name as the newer provider, so both providers
		/// read and write one file.
		/// </summary>
		private static string GetSharedPasswordKeyPath(IConnectionDataSource ds)
		{
			string configurationPath = BusinessManager.SecurityProviderService.GetConfigurationPath(ds);
			if (String.IsNullOrEmpty(configurationPath))
				return String.Empty;

			return Path.Combine(configurationPath, ds.ID + ".sharedKey");
		}

		/// <summary>
		/// Constant key used by PreparePassphrase and by KeyData to encrypt and decrypt
		/// SafePassphraseData.
		/// </summary>
		private static string BasicKey()
		{
			return "LEGACY_BASIC_KEY_PLACEHOLDER";
		}

		/// <summary>
		/// Same double-checked load as the newer provider, but the cached value is
		/// PreparePassphrase(data.PassphraseData); null on no path, no file, null data, or a logged
		/// exception.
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
					KeyData data = BusinessManager.EncryptionService.LoadObjectFromEncryptedFile<KeyData>(path, false);

					if (data == null)
						return null;

					Passphrase = PreparePassphrase(data.PassphraseData);
					return Passphrase;
				}
				catch (Exception ex)
				{
					BusinessManager.LogService.LogDebug(ex);
					return null;
				}
			}
		}

		/// <summary>
		/// Only the passphrase is cached in this provider.
		/// </summary>
		private void clearCache()
		{
			Passphrase = null;
		}

		#endregion Private method

		/// <summary>
		/// XML form of the legacy key file. PassphraseOld maps to the Passphrase element of older
		/// files, and SafePassphraseData holds the passphrase encrypted with BasicKey.
		/// </summary>
		public class KeyData
		{
			private string passphraseOld;
            public string SafePassphraseData { get; set; }

			[XmlIgnore]
			public string PassphraseData
			{
				// An empty SafePassphraseData means an older file, so the plain Passphrase element
				// is returned instead.
				get
				{
                    if (String.IsNullOrEmpty(SafePassphraseData))
                        return PassphraseOld;
                    else
                        return BusinessManager.EncryptionService.DecryptBasic(SafePassphraseData, SharedPasswordSecurityProviderLegacy.BasicKey());
				}
				set
				{
					// Null or empty is stored as an empty string, so a later read falls back to
					// PassphraseOld.
					if (String.IsNullOrEmpty(value))
                        SafePassphraseData = String.Empty;
					else
                        SafePassphraseData = BusinessManager.EncryptionService.EncryptBasic(value, SharedPasswordSecurityProviderLegacy.BasicKey());
				}
			}


			public KeyData()
			{
				// Starts empty, so a file with neither element yields an empty string rather than
				// null.
				passphraseOld = string.Empty;
			}

			[XmlElement("Passphrase")]
			public string PassphraseOld { get { return passphraseOld; } set { passphraseOld = value; } }

			public bool ShouldSerializePassphrase()
			{
				return false;
			}
		}
	}
}
