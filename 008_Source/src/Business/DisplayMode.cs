namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Whether an entry is shown for reading or being edited.
    /// </summary>
    public enum DisplayMode
    {
        View,
        Edit
    }
}
