using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of the entry-override manager (A0/A.cs) that the entry manager calls; no override is set here.
    /// </summary>
    public static class OverrideManager
    {
        public static void ApplyConnectionOverride(Connection connection, OverrideMode overrideMode, bool defaultValue)
        {
        }

        public static BaseConnectionOverride FindByTarget(Connection connection, OverrideMode overrideMode)
        {
            return null;
        }
    }
}
