namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Whether an entry must be checked out before it opens.
    /// </summary>
    public enum CheckOutMode
    {
        Default,
        Optional,
        Required,
        Automatic
    }
}
