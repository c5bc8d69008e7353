/*
 * Decides whether the application and its data source may be unlocked, and forwards lock settings
 * to ApplicationSettingsManager. EnsureApplicationUnlocked is the entry path. It returns early
 * when nothing is locked and blocks re-entry with _isInlockContext. It then runs Unlock and
 * unlocks a locked data source, re-locking the application if that fails. ProtectWithFingerprint
 * lives only in this instance, while the other settings are stored in the manager.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils.Android;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class LockService : ILockService
    {
        /// <summary>
        /// True while EnsureApplicationUnlocked is running, so a nested call returns false instead
        /// of starting a second unlock. The finally block resets it.
        /// </summary>
        private bool _isInlockContext = false;
        private bool _protectWithFingerprint = false;

        public LockService()
        {
        }

        public bool CanLockApplication => ApplicationSettingsManager.CanLockApplication;

        public bool CanLockWithApplicationPassword => ApplicationSettingsManager.CanLockWithApplicationPassword;

        public bool CanLockWithGoogleAuthenticator => ApplicationSettingsManager.UsingGoogleAuthenticator;

        public bool CanLockWithWindowsPassword => ApplicationSettingsManager.CanLockWithWindowsPassword;

        public bool CanLockWithYubikey => ApplicationSettingsManager.CanLockWithYubikey;

        public string GoogleAuthenticatorKey
        {
            get => ApplicationSettingsManager.GoogleAuthenticatorKey;
            set => ApplicationSettingsManager.GoogleAuthenticatorKey = value;
        }

        public string IntegratedValue => "Integrated";

        public bool IsLocked => ApplicationSettingsManager.IsLocked;

        public bool ProtectWithFingerprint
        {
            get => _protectWithFingerprint;
            set => _protectWithFingerprint = value;
        }

        public string ServiceName { get { return TR.LockService; } }

        public string Yubikey
        {
            get => ApplicationSettingsManager.YubikeyKey;
            set => ApplicationSettingsManager.YubikeyKey = value;
        }

        public void CheckApplicationPasswordPolicy()
        {
            ApplicationSettingsManager.CheckApplicationPasswordPolicy();
        }

        public void ClearApplicationLogon()
        {
            ApplicationSettingsManager.ClearApplicationLogon();
        }

        public bool EnsureApplicationUnlocked(string password)
        {
            // Unlocking is skipped only when both the application flag and
            // DataSourceManager.IsLocked are clear. If either one is set, the call goes through
            // the full check.
            if (!IsLocked && !DataSourceManager.IsLocked)
            {
                return true;
            }

            if (_isInlockContext)
            {
                return false;
            }

            // Set just before the try, so the finally clears it even when Unlock or the data
            // source unlock throws.
            _isInlockContext = true;

            try
            {
                var unlocked = Unlock(password);

                if (!unlocked)
                {
                    return false;
                }

                if (DataSourceManager.DataSource != null)
                {
                    if (DataSourceManager.DataSource.IsLocked)
                    {
                        // The unlock goes through ConnectionManager.DataSource, while the null and
                        // lock checks above read DataSourceManager.DataSource.
                        var dataSourceUnlocked = ConnectionManager.DataSource.Unlock();

                        if (!dataSourceUnlocked)
                        {
                            // Re-locks the application and minimizes it, so a failed data source
                            // unlock does not leave the application open.
                            Lock(true);
                            return false;
                        }
                    }
                }

                return true;
            }
            finally
            {
                _isInlockContext = false;
            }
        }

        public void EnsureLockedIfNeeded()
        {
        }

        public void Lock(bool minimize)
        {
            ApplicationSettingsManager.LockApplication(minimize);
        }

        public void SaveApplicationLogon(string password)
        {
            ApplicationSettingsManager.SaveApplicationLogon(password);
        }

        private static bool Unlock(string password)
        {
            // With logon checking on, the Yubikey, Google Authenticator and version-stamp checks
            // run in that order, and the first failure returns false without clearing IsLocked.
            // With it off, the application is unlocked and the password is not looked at.
            if (ApplicationSettingsManager.CheckApplicationLogon)
            {
                if (!TwoFactorManager.YubikeyDescriptor.ValidateApplicationMode()) return false;

                if (!TwoFactorManager.GoogleAuthenticatorDescriptor.ValidateApplicationMode()) return false;

                if (!VerifyVersionStamp(password)) return false;
            }

            ApplicationSettingsManager.IsLocked = false;

            return true;

        }

        /// <summary>
        /// Besides filling the out value, this copies the first saved data source's stamp into
        /// ApplicationSettingsManager.VersionStamp. With no saved data sources that setting is left
        /// untouched and the result is empty.
        /// </summary>
        private static void GetVersionStamp(out string versionStamp)
        {
            versionStamp = string.Empty;

            //if there is no saved datasource
            if (OptionManager.Options.DataSources.Length == 0)
                return;

            //if a datasource is saved, retrieve the version stamp
            ApplicationSettingsManager.VersionStamp = OptionManager.Options.DataSources[0].VersionStamp;

            if (string.IsNullOrEmpty(ApplicationSettingsManager.VersionStamp))
                return;

            versionStamp = ApplicationSettingsManager.VersionStamp;
        }

        private static bool VerifyVersionStamp(string password)
        {
            GetVersionStamp(out var versionStamp);

            // An empty stamp leaves nothing to verify, so the password is accepted. This is the
            // case when no data source is saved.
            if (string.IsNullOrEmpty(versionStamp))
                return true;

            //lock the application
            ApplicationSettingsManager.IsLocked = true;

            //if the versionstamp is encrypted
            if (ApplicationSettingsManager.VersionStampIsEncrypted(versionStamp))
                return ApplicationSettingsManager.VerifyVersionStamp(EnvironmentUtils.UserName, password);

            //if the versionstamp is not encrypted
            return ApplicationSettingsManager.VerifyNotEncryptedVersionStamp(password);
        }
    }
}
