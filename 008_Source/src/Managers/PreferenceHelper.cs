namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The features the edition in use offers.
    /// </summary>
    public static class PreferenceHelper
    {
        /// <summary>
        /// Synchronizers are offered in the Enterprise edition only.
        /// </summary>
        public static bool IsSynchronizationSupported => RegistrationManager.IsEnterpriseEdition;

        public static void ShowInformationMessage(string message)
        {
            Kernel.UIService.ShowMessage(message);
        }

        public static bool IsFreeEdition => RegistrationManager.IsFreeEdition;
    }
}
