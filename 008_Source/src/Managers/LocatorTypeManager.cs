using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The locator entry types. This platform has none, so no locator entry is supported.
    /// </summary>
    public static class LocatorTypeManager
    {
        public static bool IsSupported(Connection connection)
        {
            return false;
        }
    }
}
