namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A window of the user interface that a dialog is shown over.
    /// </summary>
    public interface IWindow
    {
    }
}
