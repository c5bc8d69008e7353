using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils.Android;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The application's lock: the application password (kept as a version stamp with the saved data sources), the
    /// authenticator and Yubikey second factors, and whether the application is locked now.
    /// </summary>
    public static class ApplicationSettingsManager
    {
        private const string StampText = "RDM";

        private const string EncryptedStampPrefix = "E:";

        private const int SaltLength = 32;

        public static bool IsLocked { get; set; }

        public static string LockReason { get; private set; }

        public static string GoogleAuthenticatorKey { get; set; }

        /// <summary>
        /// The public ID of the Yubikey that unlocks the application: the first 12 characters of its one-time passwords.
        /// </summary>
        public static string YubikeyKey { get; set; }

        public static string VersionStamp { get; set; }

        public static bool UsingGoogleAuthenticator => !string.IsNullOrEmpty(GoogleAuthenticatorKey);

        public static bool CanLockWithYubikey => !string.IsNullOrEmpty(YubikeyKey);

        public static bool CanLockWithApplicationPassword => !string.IsNullOrEmpty(ProtocolManager.VersionStamp);

        /// <summary>
        /// There is no Windows account on this platform to lock with.
        /// </summary>
        public static bool CanLockWithWindowsPassword => false;

        public static bool CanLockApplication => CanLockWithApplicationPassword || UsingGoogleAuthenticator || CanLockWithYubikey;

        public static bool CheckApplicationLogon => CanLockApplication;

        public static void Lock(string reason)
        {
            LockReason = reason;
            IsLocked = true;
        }

        /// <summary>
        /// Locks the application when something can unlock it; there is no window to minimize here.
        /// </summary>
        public static void LockApplication(bool minimize)
        {
            if (CanLockApplication)
            {
                Lock("Lock");
            }
        }

        /// <summary>
        /// A data source that forces an application password locks the application until it has one.
        /// </summary>
        public static void CheckApplicationPasswordPolicy()
        {
            if (DataSourceManager.DataSource != null && DataSourceManager.DataSourceSettings != null
                && DataSourceManager.DataSourceSettings.ForceApplicationPasswordWindows && !CanLockWithApplicationPassword)
            {
                Lock("Policy");
            }
        }

        /// <summary>
        /// Sets the application password: a stamp encrypted with the user and the password, kept with the saved data sources.
        /// </summary>
        public static void SaveApplicationLogon(string password)
        {
            string stamp = null;
            if (!string.IsNullOrEmpty(password))
            {
                var salt = Guid.NewGuid().ToString("N");
                stamp = EncryptedStampPrefix + salt + EncryptionManager.EncryptWithSalt(StampText, EnvironmentUtils.UserName + password, salt);
            }

            SetVersionStamp(stamp);
        }

        public static void ClearApplicationLogon()
        {
            SetVersionStamp(null);
            IsLocked = false;
        }

        public static bool VersionStampIsEncrypted(string versionStamp)
        {
            return versionStamp != null && versionStamp.StartsWith(EncryptedStampPrefix, StringComparison.Ordinal)
                && versionStamp.Length > EncryptedStampPrefix.Length + SaltLength;
        }

        public static bool VerifyVersionStamp(string userName, string password)
        {
            if (!VersionStampIsEncrypted(VersionStamp))
            {
                return false;
            }

            try
            {
                var salt = VersionStamp.Substring(EncryptedStampPrefix.Length, SaltLength);
                var cipher = VersionStamp.Substring(EncryptedStampPrefix.Length + SaltLength);
                if (EncryptionManager.DecryptWithSalt(cipher, userName + password, salt) != StampText)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            IsLocked = false;
            return true;
        }

        /// <summary>
        /// A stamp that is not encrypted is the hash of the password.
        /// </summary>
        public static bool VerifyNotEncryptedVersionStamp(string password)
        {
            if (string.IsNullOrEmpty(password) || EncryptionManager.CreateHash(password) != VersionStamp)
            {
                return false;
            }

            IsLocked = false;
            return true;
        }

        private static void SetVersionStamp(string stamp)
        {
            ProtocolManager.VersionStamp = stamp;
            foreach (var dataSource in OptionManager.Options.DataSources)
            {
                dataSource.VersionStamp = stamp;
            }

            OptionManager.SaveOptions();
        }
    }
}
