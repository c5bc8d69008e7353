using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The entries opened by themselves when the data source loads, and the ones linked to them.
    /// </summary>
    public static class AutoOpenManager
    {
        public static Connection[] LinkedConnections { get; set; }

        /// <summary>
        /// Opens the entries set to open when the application starts: the play list of the startup.
        /// </summary>
        public static void Process()
        {
            PlayListManager.OpenPlayListOnStartup();
        }

        /// <summary>
        /// Whether the application ends when its last session closes (it was started to open entries).
        /// </summary>
        public static bool CloseOnDisconnnect { get; set; }
    }
}
