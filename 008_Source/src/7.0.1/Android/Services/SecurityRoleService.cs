/*
 * Answers permission questions for connections and the data source by forwarding each call to
 * RemoteDesktopManager.Managers.SecurityRoleManager and returning its answer unchanged. Most
 * connection checks also take a defaultValue. This class decides nothing itself, so the meaning of
 * defaultValue and how access is inherited are settled in the manager. It holds no state, and
 * ServiceName is a fixed identifier.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public class SecurityRoleService : ISecurityRoleService
    {
        public string ServiceName
        {
            get
            {
                return "SecurityRoleService";
            }
        }

        public bool CanEdit(Business.Connection connection)
        {
            return RemoteDesktopManager.Managers.SecurityRoleManager.CanEdit(connection);
        }

        public bool CanEditSecurity(Business.Connection connection)
        {
            return RemoteDesktopManager.Managers.SecurityRoleManager.CanEditSecurity(connection);
        }

        /// <summary>
        /// defaultValue has no default in this and the next four checks, so each caller must choose
        /// it explicitly; it is passed on unchanged.
        /// </summary>
        public bool CanExecuteInventoryReport(Business.Connection connection, bool defaultValue)
        {
            return RemoteDesktopManager.Managers.SecurityRoleManager.CanExecuteInventoryReport(connection, defaultValue);
        }

        public bool CanExecuteRemoteTools(Business.Connection connection, bool defaultValue)
        {
            return RemoteDesktopManager.Managers.SecurityRoleManager.CanExecuteRemoteTools(connection, defaultValue);
        }

        public bool CanViewConnectionHistory(Business.Connection connection, bool defaultValue)
        {
            return RemoteDesktopManager.Managers.SecurityRoleManager.CanViewConnectionHistory(connection, defaultValue);
        }

        public bool CanViewPassword(Business.Connection connection, bool defaultValue)
        {
            return RemoteDesktopManager.Managers.SecurityRoleManager.CanViewPassword(connection, defaultValue);
        }

        public bool CanViewPasswordHistory(Business.Connection connection, bool defaultValue)
        {
            return RemoteDesktopManager.Managers.SecurityRoleManager.CanViewPasswordHistory(connection, defaultValue);
        }

        /// <summary>
        /// Takes the role array and returns the manager's string form of it; no formatting is done
        /// here.
        /// </summary>
        public string FormatRoles(string[] roles)
        {
            return RemoteDesktopManager.Managers.SecurityRoleManager.FormatRoles(roles);
        }

        /// <summary>
        /// Returns the manager's InheritedRoleInfo for one right on the connection, with nothing
        /// added in this class.
        /// </summary>
        public RemoteDesktopManager.Managers.InheritedRoleInfo GetInheritedAccessInfo(Business.Connection connection, SecurityRoleRight right)
        {
            return RemoteDesktopManager.Managers.SecurityRoleManager.GetInheritedAccessInfo(connection, right);
        }

        /// <summary>
        /// The data-source overload defaults defaultValue to false, so a call with only a right
        /// passes false. The connection overload below has no such default.
        /// </summary>
        public bool HasAccess(SecurityRoleDataSourceRight right, bool defaultValue = false)
        {
            return RemoteDesktopManager.Managers.SecurityRoleManager.HasAccess(right, defaultValue);
        }

        public bool HasAccess(Business.Connection connection, SecurityRoleRight right, bool defaultValue)
        {
            return RemoteDesktopManager.Managers.SecurityRoleManager.HasAccess(connection, right, defaultValue);
        }

        /// <summary>
        /// roles, userInfoID and userName are all passed unchanged; how the manager uses the two
        /// user identifiers is not decided here.
        /// </summary>
        public bool UserHasRole(string[] roles, string userInfoID, string userName)
        {
            return RemoteDesktopManager.Managers.SecurityRoleManager.UserHasRole(roles, userInfoID, userName);
        }
    }
}
