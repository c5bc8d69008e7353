namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The credentials a data source was opened with in this session, kept by the data source's id (upper case).
    /// </summary>
    public class DataSourceSessionState
    {
        public DataSourceSessionState(string dataSourceId)
        {
            DataSourceId = dataSourceId?.ToUpperInvariant();
        }

        public DataSourceSessionState(string dataSourceId, string userName, string domain, string password)
            : this(dataSourceId)
        {
            UserName = userName;
            Domain = domain;
            Password = password;
        }

        public DataSourceSessionState(string dataSourceId, string userName, string domain, System.Security.SecureString password)
            : this(dataSourceId, userName, domain, Daldevel.Utils.StringUtils.FromSecureString(password))
        {
        }

        public string DataSourceId { get; set; }

        public string UserName { get; set; }

        public string Domain { get; set; }

        public string Password { get; set; }
    }
}
