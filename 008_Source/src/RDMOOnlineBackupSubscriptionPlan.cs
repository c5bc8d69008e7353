namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The online backup plan of an online account.
    /// </summary>
    public enum RDMOOnlineBackupSubscriptionPlan
    {
        None,
        Basic,
        Professional
    }
}
