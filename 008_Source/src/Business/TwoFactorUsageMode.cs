namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>Why a second-factor dialog is shown.</summary>
    public enum TwoFactorUsageMode
    {
        Login,
        ConfigurationOnly
    }
}
