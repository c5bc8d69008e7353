namespace Daldevel.RemoteDesktopManager.Business.Connectors.Results
{
    public class ConnectionResult
    {
        public bool IsClosed { get; set; }
    }
}
