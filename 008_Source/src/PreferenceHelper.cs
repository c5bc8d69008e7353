namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The application's edition as the managers ask for it.
    /// </summary>
    public static class PreferenceHelper
    {
        public static bool IsFreeEdition
        {
            get { return Managers.RegistrationManager.IsFreeEdition; }
        }
    }
}
