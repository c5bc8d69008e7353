/*
 * Encrypts and decrypts connection data with a password recovered from an X.509 certificate. The
 * string overload of Initialize parses the configuration, checks the certificate named by its
 * thumbprint, then unwraps the stored hash: base64-decode, a salted decryption keyed by the
 * thumbprint, then an RSA decryption with the certificate's private key. The result is kept
 * base64-encoded in a SecureString. Encrypt and Decrypt use that password with the lowercase
 * connection ID as salt, so Initialize must succeed before either is called. EncryptHash applies
 * the same two layers in reverse, using the public key.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CertificateSecurityProvider : BaseSecurityProvider
    {
        /// <summary>
        /// Set only by the string overload of Initialize; Encrypt and Decrypt read it, so they
        /// depend on that call having succeeded first.
        /// </summary>
        private SecureString mHashedPassword;
        private string mThumbprint;

        #region Constructors

        public CertificateSecurityProvider() { }

        #endregion

        #region Properties

        public static string ProviderName { get { return "Certificate"; } }
        public override string Description { get { return UIResources.lblHelp_CertificateSecurityProvider; } }
        public override string Name { get { return ProviderName; } }
        public override bool NeedConfiguration { get { return true; } }
        private string Thumbprint
        {
            get { return mThumbprint; }
            set { mThumbprint = value; }
        }

        #endregion

        #region Public Methods

        public override string Decrypt(IConnectionDataSource dataSource, Guid connectionID, string value)
        {
            // Empty input, and input the base class already recognises as plain, pass through
            // unchanged.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (IsDecrypted(value))
            {
                return value;
            }

            try
            {
                // The salt is the lowercase connection ID, the same salt Encrypt uses, so a value
                // decrypts only for the connection whose ID it was encrypted with.
                return EncryptionManager.DecryptWithSalt(value, mHashedPassword.FromSecureString(), connectionID.ToString().ToLower());
            }
            catch
            {
                // Any failure returns the stored value unchanged instead of raising an error to
                // the caller.
                return value;
            }
        }

        public override string Encrypt(IConnectionDataSource dataSource, Connection connection)
        {
            string result;
            // The certificate is looked up again by thumbprint on every call, so removing it from
            // the store makes encryption fail with a CryptographicException.
            if (GetCertificate() == null)
            {
                throw new CryptographicException(String.Format(MsgResources.UnableToFindCertificateThumbprint, Thumbprint));
            }
            else
            {
                // The whole connection object is serialized to bytes, encrypted with the recovered
                // password and its ID as salt, then returned as base64.
                result = Convert.ToBase64String(EncryptionManager.EncryptWithSalt(SerializationManager.SaveObjectToBytes(connection), mHashedPassword.FromSecureString(), connection.ID.ToString().ToLower()));
            }

            return result;
        }

        public override bool Initialize(IConnectionDataSource dataSource, string configuration)
        {
            if (string.IsNullOrEmpty(configuration))
            {
                return false;
            }

            var configurationObject =
                SerializationManager.LoadObjectFromString<CertificateSecurityProviderConfiguration>(configuration, false);

            // The certificate is validated before the thumbprint is stored, so Thumbprint is only
            // ever set to a certificate that passed this check.
            if (CertificateManager.IsValidateCertificate(configurationObject.Thumbprint))
            {
                Thumbprint = configurationObject.Thumbprint;
                var certificate = GetCertificate();
                // The unwrapped bytes are base64-encoded and that text becomes the password used
                // by Encrypt and Decrypt.
                mHashedPassword =
                    Convert.ToBase64String(DecryptHash(configurationObject.Hash, certificate)).ToSecureString();
                return true;
            }
            else
            {
                UIService.ShowErrorMessage(
                    String.Format(MsgResources.UnableToFindCertificateThumbprint, configurationObject.Thumbprint),
                    false);
                return false;
            }
        }

        public override bool Initialize(IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult)
        {
            // Loads nothing; it reports success only if the string overload has already set a
            // thumbprint.
            return !String.IsNullOrEmpty(Thumbprint);
        }
        #endregion

        #region Private methods

        private static string EncryptHash(byte[] content, X509Certificate2 secureCertificate)
        {
            // Two layers: RSA encryption with OAEP padding (the true argument) using the public
            // key, then a salted encryption keyed by the certificate thumbprint, returned as
            // base64.
            return
                Convert.ToBase64String(
                    EncryptionManager.EncryptWithSalt(
                        ((RSACryptoServiceProvider) secureCertificate.PublicKey.Key).Encrypt(content, true),
                        GetPassCodeSalt(),
                        secureCertificate.Thumbprint));
        }

        private static string GetPassCodeSalt()
        {
            return "<PASS_CODE_SALT>";
        }

        private byte[] DecryptHash(string content, X509Certificate2 secureCertificate)
        {
            byte[] downcaseContent = Convert.FromBase64String(content);
            // The outer salted layer must be removed first, then the private key undoes the OAEP
            // RSA layer that EncryptHash applied.
            downcaseContent = EncryptionManager.DecryptWithSalt(downcaseContent, GetPassCodeSalt(), secureCertificate.Thumbprint);

            return ((RSACryptoServiceProvider) secureCertificate.PrivateKey).Decrypt(downcaseContent, true);
        }

        private X509Certificate2 GetCertificate()
        {
            return CertificateManager.FindCertificate(Thumbprint);
        }

        #endregion
    }

    /// <summary>
    /// Deserialized from the configuration string in Initialize: Hash holds the base64 wrapped
    /// password and Thumbprint names the certificate that can unwrap it.
    /// </summary>
    public class CertificateSecurityProviderConfiguration
    {
        public CertificateSecurityProviderConfiguration() { }

        public string Hash { get; set; }
        public string Thumbprint { get; set; }
    }
}
