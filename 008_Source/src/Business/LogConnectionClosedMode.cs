namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How an opened entry's session came to be closed.
    /// </summary>
    public enum LogConnectionClosedMode
    {
        Undefined,
        Unknown,
        ClosedByLog_AppCrashed
    }
}
