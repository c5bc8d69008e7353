namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>Who is shown the team server's licence-expiration warning.</summary>
    public enum PopupLicenseExpirationType
    {
        Everyone,
        AdministratorsOnly,
        Never
    }
}
