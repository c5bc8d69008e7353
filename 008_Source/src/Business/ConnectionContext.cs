namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The entry a remote command runs for.</summary>
    public class ConnectionContext
    {
        public Connection Connection { get; set; }
    }
}
