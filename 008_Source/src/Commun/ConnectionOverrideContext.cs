namespace Daldevel.RemoteDesktopManager.Commun
{
    /// <summary>
    /// Whether entry overrides are offered by this edition of the application.
    /// </summary>
    public static class ConnectionOverrideContext
    {
        public static bool IsOverrideAvailable => true;
    }
}
