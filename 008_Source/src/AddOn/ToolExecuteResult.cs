namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The outcome of running a macro, script or tool.
    /// </summary>
    public class ToolExecuteResult
    {
    }
}
