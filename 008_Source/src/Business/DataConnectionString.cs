namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The connection string an entry carries.
    /// </summary>
    public class DataConnectionString
    {
        public string ConnectionString { get; set; }
    }
}
