namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class OfflineManager
    {
        /// <summary>
        /// Whether this platform's build has the offline mode; it does.
        /// </summary>
        private static bool IsEnabledSupported => true;
    }
}
