namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The security provider a new data source starts with: the data source's own encryption only.
    /// </summary>
    public static class DefaultSecurityProvider
    {
        public static string ProviderName => SecurityProviderManager.Provider.Name;
    }
}
