namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DataSourceCategoryDetail
    {
        None,
        Generic,
        SQLServer,
        Server,
        Cloud,
    }
}
