namespace Daldevel.RemoteDesktopManager
{
    public enum SecurityRoleDataSourceRight
    {
        ConnectionsTree,
        PasswordTemplateManager
    }
}
