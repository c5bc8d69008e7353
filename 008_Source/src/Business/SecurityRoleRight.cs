namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The rights a security role gives on an entry.
    /// </summary>
    public enum SecurityRoleRight
    {
        AttachmentView,
        AttachmentAddEditDelete
    }
}
