namespace Daldevel.RemoteDesktopManager.Business
{
    public class RefreshConnectionResult
    {
        public RefreshConnectionResult(bool hasRefreshed, params Connection[] connections)
        {
            HasRefreshed = hasRefreshed;
            Connections = connections;
        }

        public bool HasRefreshed { get; }

        public Connection[] Connections { get; }
    }
}
