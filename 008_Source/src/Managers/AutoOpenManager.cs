using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The entries opened by themselves when the data source loads, and the ones linked to them.
    /// </summary>
    public static class AutoOpenManager
    {
        public static Connection[] LinkedConnections { get; set; }
    }
}
