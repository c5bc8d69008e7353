namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The state of the online account the application is signed in with.
    /// </summary>
    public static class OnlineSettingsManager
    {
        public static bool IsConnected { get; set; }
    }
}
