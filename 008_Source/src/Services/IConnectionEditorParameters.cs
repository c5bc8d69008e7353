using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// What the entry editor is opened with.
    /// </summary>
    public interface IConnectionEditorParameters
    {
        string ActionTag { get; set; }

        bool CanChangeType { get; set; }

        Connection Connection { get; set; }

        ConnectionEditMode ConnectionEditMode { get; set; }

        ConnectionOverrideMode ConnectionOverrideMode { get; set; }

        string FragmentListenerTag { get; set; }

        bool IsModal { get; set; }

        bool IsMyDefaultCredentialsMode { get; set; }

        bool IsMyDefaultPrivateKeyMode { get; set; }

        bool IsNew { get; set; }

        bool ShowGeneralTab { get; set; }

        bool ShowSidebar { get; set; }
    }
}
