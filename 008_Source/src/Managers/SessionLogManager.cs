using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Writes session events to the debug log.
    /// </summary>
    public static class SessionLogManager
    {
        public static void LogEvent(SessionLogType type, Connection connection)
        {
            LogManager.LogDebug($"{type}: {connection?.Name} ({connection?.ID})", DebugLevel.Information, false);
        }
    }
}
