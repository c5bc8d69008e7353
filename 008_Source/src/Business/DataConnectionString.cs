namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The connection string an entry carries.
    /// </summary>
    public class DataConnectionString
    {
        public string ConnectionString { get; set; }

        public static implicit operator DataConnectionString(string connectionString)
        {
            return new DataConnectionString { ConnectionString = connectionString };
        }
    }
}
