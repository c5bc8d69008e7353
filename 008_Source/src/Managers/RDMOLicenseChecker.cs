using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Licence state as the data-source code asks for it; it reads the registration of the application.
    /// </summary>
    public static class RDMOLicenseChecker
    {
        public static string SaEditionVersionCorrespondence => RegistrationManager.EnterpriseLabel;

        public static bool IsEnterpriseEdition => RegistrationManager.IsEnterpriseEdition;

        public static DateTime? GetSerialExpirationDate(string serial, bool validate)
        {
            return string.IsNullOrEmpty(serial) ? (DateTime?)null : RegistrationManager.GetExpirationDateFromSerial(serial, validate);
        }

        public static void RefreshLicense(bool showMessage)
        {
            RegistrationManager.CheckRegistration(showMessage);
        }
    }
}
