namespace Daldevel.RemoteDesktopManager.Business.Connectors.Results
{
    /// <summary>
    /// A session shown embedded in the application's own window.
    /// </summary>
    public class EmbeddedConnectionResult : CustomConnectionResult
    {
    }
}
