namespace Daldevel.Utils
{
    /// <summary>
    /// Facts about the running application that add-ons ask for.
    /// </summary>
    public static class SystemExtension
    {
        /// <summary>
        /// Whether the application runs as its enterprise edition (registered as such, never during a trial).
        /// </summary>
        public static bool IsEnterprise => Daldevel.RemoteDesktopManager.Managers.RegistrationManager.IsEnterpriseEdition;
    }
}
