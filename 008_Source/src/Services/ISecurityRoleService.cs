namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISecurityRoleService : IService
    {
        bool CanEdit(Business.Connection connection);

        bool CanEditSecurity(Business.Connection connection);

        bool CanExecuteInventoryReport(Business.Connection connection, bool defaultValue);

        bool CanExecuteRemoteTools(Business.Connection connection, bool defaultValue);

        bool CanViewConnectionHistory(Business.Connection connection, bool defaultValue);

        bool CanViewPassword(Business.Connection connection, bool defaultValue);

        bool CanViewPasswordHistory(Business.Connection connection, bool defaultValue);

        string FormatRoles(string[] roles);

        RemoteDesktopManager.Managers.InheritedRoleInfo GetInheritedAccessInfo(Business.Connection connection, SecurityRoleRight right);

        bool HasAccess(SecurityRoleDataSourceRight right, bool defaultValue = false);

        bool HasAccess(Business.Connection connection, SecurityRoleRight right, bool defaultValue);

        bool UserHasRole(string[] roles, string userInfoID, string userName);
    }
}
