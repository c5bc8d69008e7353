using System;
using System.Globalization;
using System.IO;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The edition and trial state of the application. No serial is accepted: the application runs as a trial
    /// that starts on the first run and ends after <see cref="TrialPeriodDays"/> days.
    /// </summary>
    public static class RegistrationManager
    {
        public const int TrialPeriodDays = 30;

        private const string StateFileName = "RemoteDesktopManager.registration";

        private static DateTime? trialStart;
        private static bool isFreeEdition;

        public static string CurrentEditionLabel
        {
            get { return GetEditionLabel(IsFreeEdition ? ApplicationEdition.Free : ApplicationEdition.Trial); }
        }

        public static string EnterpriseLabel
        {
            get { return GetEditionLabel(ApplicationEdition.Enterprise); }
        }

        public static int FreeRegistrationDaysLeft
        {
            get { return 0; }
        }

        public static bool IsBeta
        {
            get { return false; }
        }

        public static bool IsDefaultCredentialsSet
        {
            get { return false; }
        }

        public static bool IsEnterpriseEdition
        {
            get { return false; }
        }

        public static bool IsFreeEdition
        {
            get { return isFreeEdition; }
            set
            {
                isFreeEdition = value;
                Save();
            }
        }

        public static bool IsReady
        {
            get { return trialStart.HasValue; }
        }

        public static bool IsRegisteredFree
        {
            get { return false; }
        }

        public static bool IsStandardEdition
        {
            get { return false; }
        }

        public static bool IsTrial
        {
            get { return !IsFreeEdition; }
        }

        public static bool IsTrialExpired
        {
            get { return TrialRemainingDays <= 0; }
        }

        public static string RegisteredStandardEmail
        {
            get { return null; }
        }

        /// <summary>
        /// The file that keeps the trial start date and the free-edition choice.
        /// </summary>
        public static string StateFile
        {
            get { return Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, StateFileName); }
        }

        public static DateTime TrialStartDate
        {
            get
            {
                Initialize();
                return trialStart.Value;
            }
        }

        public static int TrialRemainingDays
        {
            get
            {
                double left = (TrialStartDate.AddDays(TrialPeriodDays) - DateTime.Now).TotalDays;
                return left <= 0 ? 0 : (int)Math.Ceiling(left);
            }
        }

        public static DateTime? UpgradeExpiration
        {
            get { return null; }
        }

        public static void Buy()
        {
        }

        public static bool CanUpdate()
        {
            return !IsTrialExpired;
        }

        public static RegistrationError CheckRegistration(bool showMessage)
        {
            Initialize();
            return IsTrialExpired ? RegistrationError.InvalidLicense : RegistrationError.LicenseOK;
        }

        public static void CheckTrial()
        {
            Initialize();

            if (IsTrial && IsTrialExpired)
            {
                Kernel.UIService?.ShowErrorMessage(GetTrialRemainingDaysLabel());
            }
        }

        public static string GetEditionLabel(ApplicationEdition edition)
        {
            return edition.ToString();
        }

        public static DateTime? GetExpirationDateFromSerial(string serial, bool validate)
        {
            return null;
        }

        public static string GetExpirationLabel()
        {
            return IsTrial ? GetTrialRemainingDaysLabel() : string.Empty;
        }

        public static string GetTrialRemainingDaysLabel()
        {
            return IsTrialExpired ? "Trial expired" : string.Format(CultureInfo.InvariantCulture, "Trial: {0} day(s) left", TrialRemainingDays);
        }

        public static void Initialize()
        {
            if (trialStart.HasValue)
            {
                return;
            }

            string file = StateFile;
            if (File.Exists(file))
            {
                string[] lines = File.ReadAllLines(file);
                DateTime start;
                if (lines.Length > 0 && DateTime.TryParse(lines[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out start))
                {
                    trialStart = start;
                    isFreeEdition = lines.Length > 1 && lines[1] == bool.TrueString;
                    return;
                }
            }

            trialStart = DateTime.Now;
            Save();
        }

        /// <summary>
        /// Forgets the state read from <see cref="StateFile"/> so that the next call reads it again.
        /// </summary>
        public static void Reset()
        {
            trialStart = null;
            isFreeEdition = false;
        }

        public static bool IsValidLicense(string serial)
        {
            return false;
        }

        public static void RequestTrial()
        {
            Initialize();
        }

        public static void SaveStandardRegistration(string email, string registrationTag)
        {
        }

        public static void ShowFreeUpgradePeriodOver()
        {
            Kernel.UIService?.ShowValidationMessage(GetExpirationLabel());
        }

        public static bool ShowRegisterEnterprise(bool closeOnCancel)
        {
            return false;
        }

        public static bool ShowRegisterFree()
        {
            return false;
        }

        public static bool ValidateEnterprise()
        {
            return false;
        }

        private static void Save()
        {
            if (!trialStart.HasValue)
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
            File.WriteAllLines(StateFile, new[] { trialStart.Value.ToString("o", CultureInfo.InvariantCulture), isFreeEdition.ToString() });
        }
    }
}
