using Business = Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class GroupConnectionTypeService : BaseConnectionTypeService<GroupConnectionType, Business.GroupConnectionTypeDescriptor>, IGroupConnectionTypeService
    {
        public GroupConnectionTypeService()
        {
        }

        public override Business.IConnectionTypeDescriptor[] Descriptors
        {
            get
            {
                return Managers.GroupConnectionTypeManager.Descriptors;
            }
        }

        public override string ServiceName { get { return "GroupConnectionTypeService"; } }

        public void EnsureNonVirtualGroup(Business.Connection connection)
        {
            Managers.GroupConnectionTypeManager.EnsureNonVirtualGroup(connection);
        }

        public override Business.GroupConnectionTypeDescriptor Find(GroupConnectionType connectionType, string connectionSubType)
        {
            return Managers.GroupConnectionTypeManager.Find(connectionType, connectionSubType);
        }

        public override string GetHost(Business.Connection connection)
        {
            return Managers.GroupConnectionTypeManager.GetHost(connection);
        }

        public override string GetHostDomain(Business.Connection connection, bool resolving = true)
        {
            return Managers.GroupConnectionTypeManager.GetHostDomain(connection);
        }

        public override string GetHostPassword(Business.Connection connection, bool resolving = true)
        {
            return Managers.GroupConnectionTypeManager.GetHostPassword(connection);
        }

        public override string GetHostUserName(Business.Connection connection, bool resolving = true)
        {
            return Managers.GroupConnectionTypeManager.GetHostUserName(connection);
        }

        public override string GetHostWithPort(Business.Connection connection)
        {
            return Managers.GroupConnectionTypeManager.GetHostWithPort(connection);
        }

        public Business.Connection[] GetInheritedGroups(Business.Connection connection, bool includeParent)
        {
            return Managers.GroupConnectionTypeManager.GetInheritedGroups(connection, includeParent, false);
        }

        public string[] GetMultiGroups(string groupName)
        {
            return Managers.GroupConnectionTypeManager.GetMultiGroups(groupName);
        }

        public string GetParentGroup(string group)
        {
            return Managers.GroupConnectionTypeManager.GetParentGroup(group);
        }

        public string GetTypeID(GroupConnectionType connectionType, string connectionSubType)
        {
            return Managers.GroupConnectionTypeManager.GetTypeID(connectionType, connectionSubType);
        }

        public bool IsCrossDepartment(string groupName)
        {
            return Managers.GroupConnectionTypeManager.IsCrossDepartment(groupName);
        }

        public override void SetHost(Business.Connection connection, string host)
        {
            Managers.GroupConnectionTypeManager.SetHost(connection, host);
        }

        public override void SetHostDomain(Business.Connection connection, string domain)
        {
            Managers.GroupConnectionTypeManager.SetHostDomain(connection, domain);
        }

        public override bool SetHostPassword(Business.Connection connection, string password)
        {
            return Managers.GroupConnectionTypeManager.SetHostPassword(connection, password);
        }

        public override void SetHostUserName(Business.Connection connection, string userName)
        {
            var results = Managers.GroupConnectionTypeManager.SetHostUserName(connection, userName);
        }

        public override void SetHostWithPort(Business.Connection connection, string host)
        {
            Managers.GroupConnectionTypeManager.SetHostWithPort(connection, host);
        }

        public void SetMultiGroups(Business.Connection currentConnection, string[] groupList)
        {
            Managers.GroupConnectionTypeManager.SetMultiGroups(currentConnection, groupList);
        }

        public string[] SplitGroup(string groupName)
        {
            return Managers.GroupConnectionTypeManager.SplitGroup(groupName);
        }

        public Business.Connection[] SplitInGroupConnections(string groupName, bool allowNull, bool isPrivateVaultConnection = false)
        {
            return Managers.GroupConnectionTypeManager.SplitInGroupConnections(groupName, allowNull, isPrivateVaultConnection);
        }
    }
}
