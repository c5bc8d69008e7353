using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The state of the running application.
    /// </summary>
    public static class CurrentApp
    {
        public static bool IsLoading => Connection.IsLoading;
    }
}
