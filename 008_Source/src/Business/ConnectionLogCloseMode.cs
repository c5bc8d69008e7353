namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How the close of an opened entry is logged.
    /// </summary>
    public enum ConnectionLogCloseMode
    {
        None,
        AddOn
    }
}
