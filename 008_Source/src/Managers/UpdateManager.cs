namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The application's update check. The maker's update service is not reachable from here, so a check finds no
    /// new version.
    /// </summary>
    public static class UpdateManager
    {
        public static bool NewVersionFound { get; private set; }

        public static void CheckForUpdate()
        {
            NewVersionFound = false;
        }
    }
}
