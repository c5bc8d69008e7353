using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The folder entry-type catalogue, and the folder paths entries are kept under.
    /// </summary>
    public interface IGroupConnectionTypeService : IBaseConnectionTypeService<GroupConnectionType, GroupConnectionTypeDescriptor>
    {
        void EnsureNonVirtualGroup(Connection connection);

        string GetHost(Connection connection);

        string GetHostDomain(Connection connection, bool resolving = true);

        string GetHostPassword(Connection connection, bool resolving = true);

        string GetHostUserName(Connection connection, bool resolving = true);

        string GetHostWithPort(Connection connection);

        Connection[] GetInheritedGroups(Connection connection, bool includeParent);

        string[] GetMultiGroups(string groupName);

        string GetParentGroup(string group);

        string GetTypeID(GroupConnectionType connectionType, string connectionSubType);

        bool IsCrossDepartment(string groupName);

        void SetHost(Connection connection, string host);

        void SetHostDomain(Connection connection, string domain);

        bool SetHostPassword(Connection connection, string password);

        void SetHostUserName(Connection connection, string userName);

        void SetHostWithPort(Connection connection, string host);

        void SetMultiGroups(Connection currentConnection, string[] groupList);

        string[] SplitGroup(string groupName);

        Connection[] SplitInGroupConnections(string groupName, bool allowNull, bool isPrivateVaultConnection = false);
    }
}
