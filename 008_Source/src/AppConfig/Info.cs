namespace Daldevel.RemoteDesktopManager.AppConfig
{
    /// <summary>
    /// Fixed parts of the addresses the application builds.
    /// </summary>
    public static class Info
    {
        public const string RemoteDesktopSlash = "/";
    }
}
