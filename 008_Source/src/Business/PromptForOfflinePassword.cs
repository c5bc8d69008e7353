namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>When the offline password is asked for.</summary>
    public enum PromptForOfflinePassword
    {
        Never,
        WhenSettingUp,
        OnAttempt
    }
}
