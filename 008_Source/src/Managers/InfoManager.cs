namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The edition the application runs as.
    /// </summary>
    public class InfoManager
    {
        public static InfoManager Instance { get; } = new InfoManager();

        public bool IsFreeEdition => Kernel.RegistrationService?.IsFreeEdition ?? true;
    }
}
