/*
 * Provides the setup entry point Initialize, which runs the trial notification step NotifyTrial.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class TrayNotifierManager
    {
        #region Initializer

        public static void Initialize()
        {
            NotifyTrial();
        }

        #endregion

        #region Notification: Trial

        public static void NotifyTrial()
        {
            
        }
        #endregion
    }
}
