namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A right that a role grants on the entries of a security group.
    /// </summary>
    public enum SecurityRoleRight
    {
        View,
        Add,
        Edit,
        Delete,
        EditSecurity,
        ViewPassword,
        ViewPasswordHistory,
        ViewConnectionHistory,
        ExecuteInventoryReport,
        ExecuteRemoteTools,
        AttachmentView,
        AttachmentAddEditDelete
    }
}
