namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a LastPass credential entry gives its credentials: from the vault, or by redirecting to the LastPass site.
    /// </summary>
    public enum LastPassModeType
    {
        Default,
        Redirect
    }
}
