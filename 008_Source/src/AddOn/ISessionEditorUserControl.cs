namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The editor an add-on shows for the settings of its entries.
    /// </summary>
    public interface ISessionEditorUserControl
    {
    }
}
