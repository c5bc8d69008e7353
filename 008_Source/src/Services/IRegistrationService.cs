using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRegistrationService : IService
    {
        string CurrentEditionLabel { get; }

        string EnterpriseLabel { get; }

        int FreeRegistrationDaysLeft { get; }

        bool IsBeta { get; }

        bool IsEnterpriseEdition { get; }

        bool IsFreeEdition { get; set; }

        bool IsReady { get; }

        bool IsRegisteredFree { get; }

        bool IsStandardEdition { get; }

        bool IsTrial { get; }

        bool IsTrialExpired { get; }

        string RegisteredStandardEmail { get; }

        int TrialRemainingDays { get; }

        DateTime? UpgradeExpiration { get; }

        void Buy();

        bool CanUpdate();

        RegistrationError CheckRegistration();

        void CheckTrial();

        string GetEditionLabel(ApplicationEdition edition);

        DateTime? GetExpirationDateFromSerial(string registrationSerial);

        string GetExpirationLabel();

        string GetTrialRemainingDaysLabel();

        bool IsValidLicense(string serial);

        void RequestTrial();

        void SaveStandardRegistration(string email, string registrationTag);

        void ShowFreeUpgradePeriodOver();

        bool ShowRegisterEnterprise(bool closeOnCancel, bool focusJump = false);

        bool ShowRegisterFree();

        bool ValidateEnterprise();

        string Serial { get; }

        bool ValidateSerial(string serial);
    }
}
