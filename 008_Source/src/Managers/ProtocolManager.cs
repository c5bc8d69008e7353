namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The protocol state that the application stamps on the data sources it saves in the options.
    /// </summary>
    public static class ProtocolManager
    {
        public static string VersionStamp { get; set; }

        public static bool Yubikey { get; set; }

        public static bool GoogleAuthenticator { get; set; }
    }
}
