namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The rights a user's custom security grants beyond add, edit and delete.
    /// </summary>
    public class BaseCustomSecurity
    {
        public bool AllowDragAndDrop { get; set; }

        public bool CanImport { get; set; }
    }
}
