using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The status of an entry (disabled, locked, warning, expired...).
    /// </summary>
    public static class ConnectionStatusManager
    {
        public static bool IsDefault(Connection connection)
        {
            return string.IsNullOrEmpty(connection.Status);
        }
    }
}
