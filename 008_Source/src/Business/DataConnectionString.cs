namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataConnectionString
    {
        public string ConnectionString { get; set; }
    }
}
