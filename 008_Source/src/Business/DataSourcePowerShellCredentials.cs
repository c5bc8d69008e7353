namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Credentials handed in by a PowerShell session for a data source.
    /// </summary>
    public class DataSourcePowerShellCredentials
    {
        public string DataSourceId { get; set; }

        public string UserName { get; set; }

        public System.Security.SecureString Password { get; set; }
    }
}
