namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// The application's own settings.
    /// </summary>
    public sealed class Settings
    {
        public static Settings Default { get; } = new Settings();

        public bool ReloadSessionAtStartup { get; set; }
    }
}
