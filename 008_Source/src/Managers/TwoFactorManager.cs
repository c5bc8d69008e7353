namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Second-factor check before a locked data source opens. No factor is set up here, so the check fails.
    /// </summary>
    internal static partial class TwoFactorManager
    {
        public static bool Validate()
        {
            return false;
        }
    }
}
