namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// What the current registration allows.
    /// </summary>
    public static class RegistrationInfo
    {
        public static bool CanLoadEnterpriseDataSource => RegistrationManager.IsEnterpriseEdition;

        public static bool IsTrialExpired => RegistrationManager.IsTrialExpired;
    }
}
