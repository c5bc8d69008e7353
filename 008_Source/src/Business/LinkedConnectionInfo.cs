namespace Daldevel.RemoteDesktopManager.Business
{
    public class LinkedConnectionInfo
    {
        public LinkedConnectionInfo(Connection connection, LinkedConnectionInfoOrigin origin)
        {
            Connection = connection;
            Origin = origin;
        }

        public Connection Connection { get; }

        public LinkedConnectionInfoOrigin Origin { get; }
    }
}
