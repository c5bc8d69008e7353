namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The buttons a modal message dialog shows.
    /// </summary>
    public enum DialogType
    {
        YesNoCancel,
    }
}
