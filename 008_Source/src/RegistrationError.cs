namespace Daldevel.RemoteDesktopManager
{
    public enum RegistrationError
    {
        LicenseOK,
        InvalidLicense,
        BlackListedLicense,
        DaldevelServerLicenseNotSupported
    }
}
