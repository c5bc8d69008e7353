using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Forms
{
    /// <summary>
    /// The main window of the host: its entry filter and selection.
    /// </summary>
    public interface IMainForm
    {
        string Filter { get; set; }

        void ApplyFilter();

        void SelectConnections(Connection[] connections);

        string CurrentGroup { get; }
    }
}
