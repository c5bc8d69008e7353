namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ConnectionStringDataProviderType
    {
        OdbcProvider,
        OleDbProvider,
        OracleProvider,
        SqlProvider,
        SqlCePrivider
    }
}
