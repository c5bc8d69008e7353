/*
 * Keeps client certificates as PKCS#12 blobs inside the application options and turns them back
 * into X509Certificate2 objects on demand. Each stored item holds the certificate data and its
 * password, encrypted with the key from GetEncryptionKey. GetCertificates decrypts and imports
 * every item, and FindCertificate and the private-key and validity checks search that newly
 * imported list by thumbprint. InstallCertificate and UninstallCertificate edit the
 * InstalledCertificates list and then call OptionManager.SaveOptions to store the change. The
 * other helpers format certificate details, map key-size values to bit counts, write PFX files and
 * parse distinguished names.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Android.Widget;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Services.Android;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Provides certificate management methods.
    /// </summary>
    public static class CertificateManager
    {
        /// <summary>
        /// Finds a certificate.
        /// </summary>
        /// <param name="thumbprint">The certificate's thumbprint.</param>
        /// <returns>The certificate.</returns>
        public static X509Certificate2 FindCertificate(string thumbprint)
        {
            // Every call decrypts and re-imports all stored items. It uses the default
            // removeInvalidCertificates of false, so unreadable items are logged but left in
            // place.
            var certificates = GetCertificates();
            foreach (var cert in certificates)
            {
                // This is plain string equality, so it is ordinal and case-sensitive. Callers must
                // pass the thumbprint in the same form that X509Certificate2.Thumbprint returns.
                // The first match wins, and null means no stored certificate matched.
                if (cert.Thumbprint == thumbprint)
                {
                    return cert;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates <see cref="X509Certificate2" /> to string representation.
        /// </summary>
        /// <param name="certificate2">The X509 certificate.</param>
        /// <returns>String representation of X509Certificate2</returns>
        public static string GenerateX509CertificateInformationString(X509Certificate2 certificate2)
        {
            // Each section is built the same way: a resource label, then the value, then a blank
            // line. Format strings receive the value as their only argument.
            string output = string.Empty;

            // With forIssuer false this gives the subject's simple name; the next line passes true
            // to get the issuer's simple name.
            output += string.Format(Resources.CertificatesProperties.Label_Certificate_Name_Display_Name_0 + Environment.NewLine, certificate2.GetNameInfo(X509NameType.SimpleName, false));

            output += string.Format(Resources.CertificatesProperties.Lablel_Certificate_Name_Display_Name_0 + Environment.NewLine, certificate2.GetNameInfo(X509NameType.SimpleName, true));

            output += string.Format(Resources.CertificatesProperties.Lablel_Certificate_Expires_On_0 + Environment.NewLine, certificate2.GetExpirationDateString());

            output += Environment.NewLine + Environment.NewLine;

            output += Resources.CertificatesProperties.Lablel_Issued_by + Environment.NewLine;
            output += Resources.CertificatesProperties.Label_Subject + Environment.NewLine;
            output += certificate2.Subject + Environment.NewLine + Environment.NewLine;

            output += Resources.CertificatesProperties.Lablel_Issued_by + Environment.NewLine;
            output += Resources.CertificatesProperties.Lablel_Issuer + Environment.NewLine;
            output += certificate2.Issuer + Environment.NewLine + Environment.NewLine;

            output += Resources.CertificatesProperties.Lablel_Miscellaneous + Environment.NewLine;
            output += Resources.CertificatesProperties.Label_Version + Environment.NewLine;
            output += certificate2.Version + Environment.NewLine + Environment.NewLine;

            output += string.Format(Resources.CertificatesProperties.Label_Valid_From_Now_0_To_1 + Environment.NewLine, certificate2.NotBefore);

            output += string.Format(Resources.CertificatesProperties.label_until_2 + Environment.NewLine, certificate2.NotAfter);

            output += Environment.NewLine;

            output += Resources.CertificatesProperties.Lablel_Miscellaneous + Environment.NewLine;
            output += Resources.CertificatesProperties.Label_Thumbprint + Environment.NewLine;
            output += certificate2.Thumbprint + Environment.NewLine + Environment.NewLine;

            output += Resources.CertificatesProperties.Lablel_Miscellaneous + Environment.NewLine;
            output += Resources.CertificatesProperties.Lablel_Serial_Number + Environment.NewLine;
            output += certificate2.SerialNumber + Environment.NewLine + Environment.NewLine;

            output += Resources.CertificatesProperties.Lablel_Miscellaneous + Environment.NewLine;
            output += Resources.CertificatesProperties.Lablel_Signature_algorithm + Environment.NewLine;
            output += certificate2.PublicKey.Oid.FriendlyName + Environment.NewLine + Environment.NewLine;

            output += Resources.CertificatesProperties.Lablel_Miscellaneous + Environment.NewLine;
            output += Resources.CertificatesProperties.Label_Public_Key_Value + Environment.NewLine;
            output += certificate2.PublicKey.EncodedKeyValue.Format(false) + Environment.NewLine + Environment.NewLine;

            output += Resources.CertificatesProperties.Lablel_Miscellaneous + Environment.NewLine;
            output += Resources.CertificatesProperties.Label_Raw_Data + Environment.NewLine;
            // Only the size of the raw data in bytes is written, not the bytes themselves.
            output += certificate2.RawData.Length + Environment.NewLine + Environment.NewLine;

            output += Resources.CertificatesProperties.Lablel_Miscellaneous + Environment.NewLine;
            output += Resources.CertificatesProperties.Lablel_Certificate_Text + Environment.NewLine;
            // Concatenation calls the certificate's ToString for the full text dump.
            output += certificate2 + Environment.NewLine;

            return output;
        }

        /// <summary>
        /// Gets all certificates.
        /// </summary>
        /// <returns>The certificates.</returns>
        public static X509Certificate2[] GetCertificates(bool removeInvalidCertificates = false)
        {
            // One stored item can yield several certificates, because every certificate in its
            // imported collection is added.
            List<X509Certificate2> certificates = new List<X509Certificate2>();
            // Failed items are gathered here and removed only after the loop. This keeps the
            // collection from being changed while it is being enumerated.
            List<CertificateItem> invalidItems = new List<CertificateItem>();
            foreach (CertificateItem item in OptionManager.Options.InstalledCertificates)
            {
                try
                {
                    // The password is decrypted with the same key that InstallCertificate used to
                    // encrypt it. A failure here or in Import goes to the catch below.
                    string password = EncryptionManager.DecryptBasic(item.EncryptedPassword, GetEncryptionKey());
                    X509Certificate2Collection collection = new X509Certificate2Collection();
                    // DefaultKeySet is used here, while install and uninstall import with
                    // PersistKeySet.
                    collection.Import(item.CertificateData, password, X509KeyStorageFlags.DefaultKeySet);
                    foreach (X509Certificate2 cert in collection)
                    {
                        certificates.Add(cert);
                    }
                }
                catch (Exception ex)
                {
                    // A failed item is skipped. If removal was not requested, the item stays
                    // stored and fails again on the next call.
                    LogManager.LogError(ex);
                    if (removeInvalidCertificates)
                    {
                        invalidItems.Add(item);
                    }
                }
            }

            if (removeInvalidCertificates)
            {
                if (invalidItems.Count > 0)
                {
                    // For example, if two items fail, the message is formatted with 2. The removal
                    // below happens whatever the call returns.
                    var result = UIService.ShowErrorMessage(string.Format(Properties.MsgResources.XCertificatesCouldNotBeRecoveredAndHaveBeenRemoved, invalidItems.Count), false);
                    foreach (CertificateItem item in invalidItems)
                    {
                        var removed = OptionManager.Options.InstalledCertificates.Remove(item);
                    }

                    // Options are saved only when at least one item was removed.
                    OptionManager.SaveOptions();
                }
            }

            return certificates.ToArray();
        }

        /// <summary>
        /// Installs a certificate.
        /// </summary>
        /// <param name="path">The certificate file path.</param>
        /// <returns>A boolean indicating success or failure.</returns>
        public static bool InstallCertificate(string path)
        {
            try
            {
                // The callback shows a toast and returns false for an empty entry. A null result
                // makes the method return false without importing anything.
                string password = UIService.ShowTextFieldSheetAlert(Properties.UIResources.lblPassword, string.Empty, value =>
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        UIUtils.ShowToast(Properties.MsgResources.ThePasswordIsRequired, ToastLength.Long);
                        return false;
                    }

                    return true;
                }, string.Empty, true);

                if (password == null)
                {
                    return false;
                }

                X509Certificate2Collection collection = new X509Certificate2Collection();
                // A wrong password or an unreadable file throws. The catch below logs it and
                // returns false, and no item is added.
                collection.Import(System.IO.File.ReadAllBytes(path), password, X509KeyStorageFlags.PersistKeySet);

                if (collection.Count > 0)
                {
                    foreach (var cert in collection)
                    {
                        // Only certificates that carry a private key produce stored items;
                        // certificates in the file without a key are skipped.
                        if (cert.HasPrivateKey)
                        {
                            // FindCertificate re-imports all stored items, so a thumbprint that is
                            // already installed is not added again.
                            if (FindCertificate(cert.Thumbprint) == null)
                            {
                                // Each qualifying certificate adds an item holding the whole
                                // collection, re-exported with the user's password. For example, a
                                // file with two new private-key certificates yields two items, and
                                // each item holds both certificates.
                                CertificateItem item = new CertificateItem()
                                {
                                    EncryptedPassword = EncryptionManager.EncryptBasic(password, GetEncryptionKey()),
                                    CertificateData = collection.Export(X509ContentType.Pkcs12, password)
                                };

                                OptionManager.Options.InstalledCertificates.Add(item);
                            }
                        }
                    }

                    // Options are saved whenever the file held any certificate, even if none were
                    // added.
                    OptionManager.SaveOptions();
                }

                // True means no exception occurred. It is also returned when nothing was added.
                return true;
            }
            catch (Exception exception)
            {
                LogManager.LogError(exception);
                return false;
            }
        }

        /// <summary>
        /// Uninstalls a certificate.
        /// </summary>
        /// <param name="thumbprint">The certificate's thumbprint.</param>
        /// <returns>A boolean indicating success or failure.</returns>
        public static bool UninstallCertificate(string thumbprint)
        {
            try
            {
                // Matching items are collected first and removed after the loop has finished
                // enumerating.
                List<CertificateItem> itemsToRemove = new List<CertificateItem>();

                foreach (var item in OptionManager.Options.InstalledCertificates)
                {
                    // Unlike in GetCertificates, a failure to decrypt or import any item ends the
                    // whole method. The catch returns false and nothing is removed.
                    string password = EncryptionManager.DecryptBasic(item.EncryptedPassword, GetEncryptionKey());
                    X509Certificate2Collection collection = new X509Certificate2Collection();
                    collection.Import(item.CertificateData, password, X509KeyStorageFlags.PersistKeySet);
                    foreach (var cert in collection)
                    {
                        if (cert.Thumbprint == thumbprint)
                        {
                            itemsToRemove.Add(item);
                            // One match is enough to mark the item, so the rest of its collection
                            // is not checked.
                            break;
                        }
                    }
                }

                // Every item containing the thumbprint is removed. Because an item can hold
                // several certificates, this can also drop certificates that share the item.
                if (itemsToRemove.Count > 0)
                {
                    foreach (var item in itemsToRemove)
                    {
                        var removed = OptionManager.Options.InstalledCertificates.Remove(item);
                    }

                    OptionManager.SaveOptions();
                }

                // True is returned even when no stored item matched.
                return true;
            }
            catch (Exception exception)
            {
                LogManager.LogError(exception);
                return false;
            }
        }

        /// <summary>
        /// The same key encrypts passwords at install and decrypts them on every read. If this
        /// value changes, existing items no longer decrypt, and GetCertificates(true) would remove
        /// them.
        /// </summary>
        private static string GetEncryptionKey()
        {
            return "ENCRYPTION_KEY_PLACEHOLDER";
        }

        /// <summary>
        /// Determines whether a certificate (by thumbprint) has a private key.
        /// </summary>
        /// <param name="thumbprint">The certificate's thumbprint.</param>
        /// <returns>A boolean indicating whether the certificate has a private key.</returns>
        public static bool IsCertificateHasPrivateKey(string thumbprint)
        {
            // A null or empty thumbprint returns false before any stored certificate is imported.
            if (string.IsNullOrEmpty(thumbprint) || string.IsNullOrEmpty(thumbprint))
            {
                return false;
            }

            X509Certificate2 cert = FindCertificate(thumbprint);
            // The certificate comes from a stored item's collection, so it may lack a private key
            // even though installation required one for the certificate that created the item.
            return cert != null && cert.HasPrivateKey;
        }

        /// <summary>
        /// Determines whether a certificate (by thumbprint) is valid.
        /// </summary>
        /// <param name="thumbprint">The certificate's thumbprint.</param>
        /// <returns>A boolean indicating whether the certificate is installed.</returns>
        public static bool IsValidateCertificate(string thumbprint)
        {
            if (string.IsNullOrEmpty(thumbprint) || string.IsNullOrEmpty(thumbprint))
            {
                return false;
            }

            // Validity here means only that a stored item imports and contains this thumbprint.
            // Dates and the certificate chain are not checked.
            X509Certificate2 cert = FindCertificate(thumbprint);

            return cert != null;
        }

        /// <summary>
        /// Converts a <see cref="CertificateKeySize"/> value to a number.
        /// </summary>
        /// <param name="value">The key size value.</param>
        /// <returns>The number corresponding to the key size.</returns>
        public static int KeySizeToInt(CertificateKeySize value)
        {
            // For example, large maps to 2048 bits. Any value not listed, including an integer
            // cast to the enum, falls through to 4096.
            switch (value)
            {
                case CertificateKeySize.tiny:
                    return 384;
                case CertificateKeySize.small:
                    return 512;
                case CertificateKeySize.medium:
                    return 1024;
                case CertificateKeySize.large:
                    return 2048;
                case CertificateKeySize.veryLarge:
                    return 8192;
                case CertificateKeySize.huge:
                    return 16384;
                default:
                    return 4096;
            }
        }

        /// <summary>
        /// Saves a certificate to a PFX file.
        /// </summary>
        /// <param name="certificate">The certificate to save.</param>
        /// <param name="fileName">The file name.</param>
        /// <param name="password">The password.</param>
        public static void SaveToPfx(X509Certificate2 certificate, string fileName, string password)
        {
            // The method returns silently without writing anything, so the caller gets no sign
            // that nothing was saved.
            if (string.IsNullOrEmpty(fileName) || certificate == null)
            {
                return;
            }

            // An empty password is turned into null, so Export receives null rather than an empty
            // string.
            if (password == string.Empty)
            {
                password = null;
            }

            // File.Create overwrites an existing file, and the using block disposes the stream.
            using (Stream file = File.Create(fileName))
            {
                byte[] data = certificate.Export(X509ContentType.Pfx, password);

                file.Write(data, 0, data.Length);
                file.Close();
            }
        }

        /// <summary>
        /// Verifies whether a given distinguished name is valid for a x509 certificate.
        /// </summary>
        /// <param name="distinguishedName">The distinguished name to validate.</param>
        /// <returns>A boolean indicating whether the distinguished name is valid.</returns>
        public static bool ValidateDN(string distinguishedName)
        {
            try
            {
                // The constructor does the parsing, and the result is discarded. Only
                // CryptographicException is caught; any other exception from the constructor
                // propagates to the caller.
                new X500DistinguishedName(distinguishedName);
                return true;
            }
            catch (CryptographicException ex)
            {
                // The parser's message is shown to the user, and the name is reported as invalid.
                UIService.ShowValidationMessage(ex.Message);
                return false;
            }
        }
    }
}
