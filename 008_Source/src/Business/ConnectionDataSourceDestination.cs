namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ConnectionDataSourceDestination
    {
        Default,
        ConfiguredDataSource,
        Datasource,
        None,
        Private,
        SpecificDataSource,
        Trash
    }
}
