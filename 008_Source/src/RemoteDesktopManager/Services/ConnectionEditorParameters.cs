/*
 * Mutable set of options passed to a connection editor. The constructor sets defaults that show
 * the general tab and the sidebar and leave every other flag off. The edit mode is Default and the
 * override mode is None. Connection is not set there, so it stays null until the caller assigns
 * the entry to edit.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class ConnectionEditorParameters : IConnectionEditorParameters
    {
        /// <summary>
        /// ShowGeneralTab and ShowSidebar are the only flags that start true. Callers that want a
        /// bare editor must clear them explicitly.
        /// </summary>
        public ConnectionEditorParameters()
        {
            this.ActionTag = null;
            this.CanChangeType = false;
            this.ConnectionEditMode = ConnectionEditMode.Default;
            this.FragmentListenerTag = null;
            this.IsMyDefaultCredentialsMode = false;
            this.IsMyDefaultPrivateKeyMode = false;
            this.IsNew = false;
            this.ShowGeneralTab = true;
            this.ShowSidebar = true;
            this.IsModal = false;
            this.ConnectionOverrideMode = ConnectionOverrideMode.None;
        }

        public string ActionTag { get; set; }
        public bool CanChangeType { get; set; }
        /// <summary>
        /// The only property the constructor does not touch, so it keeps its default of null.
        /// </summary>
        public Connection Connection { get; set; }
        public ConnectionEditMode ConnectionEditMode { get; set; }
        public ConnectionOverrideMode ConnectionOverrideMode { get; set; }
        public string FragmentListenerTag { get; set; }
        public bool IsModal { get; set; }
        public bool IsMyDefaultCredentialsMode { get; set; }
        public bool IsMyDefaultPrivateKeyMode { get; set; }
        public bool IsNew { get; set; }
        public bool ShowGeneralTab { get; set; }
        public bool ShowSidebar { get; set; }
    }
}
