namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ConnectionStringDataSourceType
    {
        AccessDataSource,
        OdbcDataSource,
        OracleDataSource,
        SqlDataSource,
        SqlFileDataSource,
        SqlCeDataSource
    }
}
