using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class OverrideManager
    {
        /// <summary>
        /// The override in force on an entry (the user's, else this machine's) when it replaces the entry's credentials.
        /// </summary>
        public static BaseConnectionOverride FindByTarget(Connection connection, OverrideMode overrideMode)
        {
            var connectionOverride = GetConnectionOverride(connection, OverrideMode.LocalThenGlobal);
            return connectionOverride != null && connectionOverride.OverrideCredential ? connectionOverride : null;
        }
    }
}
