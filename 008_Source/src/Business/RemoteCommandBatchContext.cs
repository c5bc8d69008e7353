namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>Remote commands to run together, and their results.</summary>
    public class RemoteCommandBatchContext
    {
    }
}
