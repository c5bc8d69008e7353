namespace Daldevel.RemoteDesktopManager.Business
{
    public class JumpCommandConnection
    {
        public string DataSourceID { get; set; }

        public Connection ParentConnection { get; set; }
    }
}
