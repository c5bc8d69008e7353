namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DataSourceCategory
    {
        Default,
        Database,
        SQLServer,
        Advanced,
        Cloud,
        File,
        Team,
    }
}
