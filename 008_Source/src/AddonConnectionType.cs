namespace Daldevel.RemoteDesktopManager
{
    public enum AddonConnectionType
    {
        Daldevel,
        DaldevelICP,
        Leecherspot,
        SchedulingErrorLogTask,
        AmmyyAdminAddOn,
        AzureStorageExplorerAddOn
    }
}
