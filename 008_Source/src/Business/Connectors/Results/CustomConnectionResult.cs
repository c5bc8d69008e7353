namespace Daldevel.RemoteDesktopManager.Business.Connectors.Results
{
    /// <summary>
    /// A session opened inside the application rather than as an outside process.
    /// </summary>
    public class CustomConnectionResult : ConnectionResult
    {
    }
}
