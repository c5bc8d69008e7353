namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DataSourceUsage
    {
        None,
        Database,
        Connection,
        Connections,
        Team,
        UserSpecific,
        Everyone,
        Production,
        Both,
        FilePerDataSourceWithMerge,
    }
}
