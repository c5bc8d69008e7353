namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// How the SQL Server data source signs in to the server.
    /// </summary>
    public enum SqlServerLoginMode
    {
        standard,
        integratedSecurity,
        custom,
        azureActiveDirectoryPassword,
        azureActiveDirectoryIntegrated,
        Account
    }
}
