using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    internal class RegistrationService : IRegistrationService
    {
        public string CurrentEditionLabel
        {
            get
            {
                return RemoteDesktopManager.Managers.RegistrationManager.CurrentEditionLabel;
            }
        }

        public string EnterpriseLabel
        {
            get
            {
                return RemoteDesktopManager.Managers.RegistrationManager.EnterpriseLabel;
            }
        }

        public int FreeRegistrationDaysLeft
        {
            get
            {
                return RemoteDesktopManager.Managers.RegistrationManager.FreeRegistrationDaysLeft;
            }
        }

        public bool IsBeta
        {
            get
            {
                return RemoteDesktopManager.Managers.RegistrationManager.IsBeta;
            }
        }

        public bool IsEnterpriseEdition
        {
            get
            {
                return RemoteDesktopManager.Managers.RegistrationManager.IsEnterpriseEdition;
            }
        }

        public bool IsFreeEdition
        {
            get
            {
                return RemoteDesktopManager.Managers.RegistrationManager.IsFreeEdition;
            }

            set
            {
                RemoteDesktopManager.Managers.RegistrationManager.IsFreeEdition = value;
            }
        }

        public bool IsReady
        {
            get
            {
                return RemoteDesktopManager.Managers.RegistrationManager.IsReady;
            }
        }

        public bool IsRegisteredFree
        {
            get
            {
                return RemoteDesktopManager.Managers.RegistrationManager.IsRegisteredFree;
            }
        }

        public bool IsStandardEdition
        {
            get
            {
                return RemoteDesktopManager.Managers.RegistrationManager.IsStandardEdition;
            }
        }

        public bool IsTrial
        {
            get
            {
                return RemoteDesktopManager.Managers.RegistrationManager.IsTrial;
            }
        }

        public bool IsTrialExpired
        {
            get
            {
                return RemoteDesktopManager.Managers.RegistrationManager.IsTrialExpired;
            }
        }

        public string RegisteredStandardEmail
        {
            get
            {
                return RemoteDesktopManager.Managers.RegistrationManager.RegisteredStandardEmail;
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
                return RemoteDesktopManager.Managers.RegistrationManager.TrialRemainingDays;
            }
        }

        public DateTime? UpgradeExpiration
        {
            get
            {
                return RemoteDesktopManager.Managers.RegistrationManager.UpgradeExpiration;
            }
        }

        public void Buy()
        {
            RemoteDesktopManager.Managers.RegistrationManager.Buy();
        }

        public bool CanUpdate()
        {
            return RemoteDesktopManager.Managers.RegistrationManager.CanUpdate();
        }

        public RegistrationError CheckRegistration()
        {
            return RemoteDesktopManager.Managers.RegistrationManager.CheckRegistration(true);
        }

        public void CheckTrial()
        {
            RemoteDesktopManager.Managers.RegistrationManager.CheckTrial();
        }

        public string GetEditionLabel(ApplicationEdition edition)
        {
            return RemoteDesktopManager.Managers.RegistrationManager.GetEditionLabel(edition);
        }

        public DateTime? GetExpirationDateFromSerial(string registrationSerial)
        {
            return RemoteDesktopManager.Managers.RegistrationManager.GetExpirationDateFromSerial(registrationSerial, true);
        }

        public string GetExpirationLabel()
        {
            return RemoteDesktopManager.Managers.RegistrationManager.GetExpirationLabel();
        }

        public string GetTrialRemainingDaysLabel()
        {
            return RemoteDesktopManager.Managers.RegistrationManager.GetTrialRemainingDaysLabel();
        }

        public bool IsValidLicense(string serial)
        {
            return RemoteDesktopManager.Managers.RegistrationManager.IsValidLicense(serial);
        }

        public void RequestTrial()
        {
            RemoteDesktopManager.Managers.RegistrationManager.RequestTrial();
        }

        public void SaveStandardRegistration(string email, string registrationTag)
        {
            RemoteDesktopManager.Managers.RegistrationManager.SaveStandardRegistration(email, registrationTag);
        }

        public void ShowFreeUpgradePeriodOver()
        {
            RemoteDesktopManager.Managers.RegistrationManager.ShowFreeUpgradePeriodOver();
        }

        public bool ShowRegisterEnterprise(bool closeOnCancel, bool focusJump = false)
        {
            return RemoteDesktopManager.Managers.RegistrationManager.ShowRegisterEnterprise(closeOnCancel);
        }

        public bool ShowRegisterFree()
        {
            return RemoteDesktopManager.Managers.RegistrationManager.ShowRegisterFree();
        }

        public bool ValidateEnterprise()
        {
            return RemoteDesktopManager.Managers.RegistrationManager.ValidateEnterprise();
        }
    }
}
