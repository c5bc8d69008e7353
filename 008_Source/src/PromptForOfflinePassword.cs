namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// When a data source asks for the offline password.
    /// </summary>
    public enum PromptForOfflinePassword
    {
        Never,
        OnAttempt,
        Always
    }
}
