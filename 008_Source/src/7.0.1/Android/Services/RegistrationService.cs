using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    internal class RegistrationService : IRegistrationService
    {
        public string CurrentEditionLabel
        {
            get
            {
                return Managers.RegistrationManager.CurrentEditionLabel;
            }
        }

        public string EnterpriseLabel
        {
            get
            {
                return Managers.RegistrationManager.EnterpriseLabel;
            }
        }

        public int FreeRegistrationDaysLeft
        {
            get
            {
                return Managers.RegistrationManager.FreeRegistrationDaysLeft;
            }
        }

        public bool IsBeta
        {
            get
            {
                return Managers.RegistrationManager.IsBeta;
            }
        }

        public bool IsEnterpriseEdition
        {
            get
            {
                return Managers.RegistrationManager.IsEnterpriseEdition;
            }
        }

        public bool IsFreeEdition
        {
            get
            {
                return Managers.RegistrationManager.IsFreeEdition;
            }

            set
            {
                Managers.RegistrationManager.IsFreeEdition = value;
            }
        }

        public bool IsReady
        {
            get
            {
                return Managers.RegistrationManager.IsReady;
            }
        }

        public bool IsRegisteredFree
        {
            get
            {
                return Managers.RegistrationManager.IsRegisteredFree;
            }
        }

        public bool IsStandardEdition
        {
            get
            {
                return Managers.RegistrationManager.IsStandardEdition;
            }
        }

        public bool IsTrial
        {
            get
            {
                return Managers.RegistrationManager.IsTrial;
            }
        }

        public bool IsTrialExpired
        {
            get
            {
                return Managers.RegistrationManager.IsTrialExpired;
            }
        }

        public string RegisteredStandardEmail
        {
            get
            {
                return Managers.RegistrationManager.RegisteredStandardEmail;
            }
        }

        public string ServiceName
        {
            get
            {
                return "RegistrationService";
            }
        }

        public int TrialRemainingDays
        {
            get
            {
                return Managers.RegistrationManager.TrialRemainingDays;
            }
        }

        public DateTime? UpgradeExpiration
        {
            get
            {
                return Managers.RegistrationManager.UpgradeExpiration;
            }
        }

        public void Buy()
        {
            Managers.RegistrationManager.Buy();
        }

        public bool CanUpdate()
        {
            return Managers.RegistrationManager.CanUpdate();
        }

        public RegistrationError CheckRegistration()
        {
            return Managers.RegistrationManager.CheckRegistration(true);
        }

        public void CheckTrial()
        {
            Managers.RegistrationManager.CheckTrial();
        }

        public string GetEditionLabel(ApplicationEdition edition)
        {
            return Managers.RegistrationManager.GetEditionLabel(edition);
        }

        public DateTime? GetExpirationDateFromSerial(string registrationSerial)
        {
            return Managers.RegistrationManager.GetExpirationDateFromSerial(registrationSerial, true);
        }

        public string GetExpirationLabel()
        {
            return Managers.RegistrationManager.GetExpirationLabel();
        }

        public string GetTrialRemainingDaysLabel()
        {
            return Managers.RegistrationManager.GetTrialRemainingDaysLabel();
        }

        public bool IsValidLicense(string serial)
        {
            return Managers.RegistrationManager.IsValidLicense(serial);
        }

        public void RequestTrial()
        {
            Managers.RegistrationManager.RequestTrial();
        }

        public void SaveStandardRegistration(string email, string registrationTag)
        {
            Managers.RegistrationManager.SaveStandardRegistration(email, registrationTag);
        }

        public void ShowFreeUpgradePeriodOver()
        {
            Managers.RegistrationManager.ShowFreeUpgradePeriodOver();
        }

        public bool ShowRegisterEnterprise(bool closeOnCancel, bool focusJump = false)
        {
            return Managers.RegistrationManager.ShowRegisterEnterprise(closeOnCancel);
        }

        public bool ShowRegisterFree()
        {
            return Managers.RegistrationManager.ShowRegisterFree();
        }

        public bool ValidateEnterprise()
        {
            return Managers.RegistrationManager.ValidateEnterprise();
        }

        public string Serial => Managers.OptionManager.Options.RegistrationSerial;

        public bool ValidateSerial(string serial)
        {
            return Managers.RegistrationManager.IsValidLicense(serial);
        }
    }
}
