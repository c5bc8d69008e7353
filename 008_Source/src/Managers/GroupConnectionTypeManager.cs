using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The folder entry-type catalogue: the folder types, and the host and credentials a folder holds.
    /// </summary>
    public static class GroupConnectionTypeManager
    {
        private static readonly List<GroupConnectionTypeDescriptor> _descriptors = new List<GroupConnectionTypeDescriptor>
        {
            new GroupConnectionTypeDescriptor(GroupConnectionType.StandardFolder, "Folder", false),
            new GroupConnectionTypeDescriptor(GroupConnectionType.Company, "Company", false),
            new GroupConnectionTypeDescriptor(GroupConnectionType.Customer, "Customer", false),
            new GroupConnectionTypeDescriptor(GroupConnectionType.Database, "Database", true),
            new GroupConnectionTypeDescriptor(GroupConnectionType.Domain, "Domain", true),
            new GroupConnectionTypeDescriptor(GroupConnectionType.Server, "Server", true),
            new GroupConnectionTypeDescriptor(GroupConnectionType.MultiRDPConnections, "Multi RDP Connections", true),
        };

        public static GroupConnectionTypeDescriptor[] Descriptors
        {
            get { return _descriptors.ToArray(); }
        }

        public static GroupConnectionTypeDescriptor Find(GroupConnectionType groupType, string connectionSubType)
        {
            foreach (GroupConnectionTypeDescriptor desc in _descriptors)
            {
                if (desc.IsOfType(groupType, connectionSubType))
                    return desc;
            }

            return null;
        }

        public static bool IsSupported(GroupDetailsConnection groupDetails)
        {
            return groupDetails != null && Find(groupDetails.GroupType, groupDetails.ConnectionSubType) != null;
        }

        public static DataConnectionString GetConnectionString(Connection connection)
        {
            return null;
        }

        public static void SetConnectionString(Connection connection, DataConnectionString value)
        {
        }

        public static string GetHost(Connection connection)
        {
            return SupportHost(connection) ? connection.Host ?? string.Empty : string.Empty;
        }

        public static void SetHost(Connection connection, string value)
        {
            if (SupportHost(connection))
                connection.Host = value;
        }

        public static string GetHostWithPort(Connection connection)
        {
            string host = GetHost(connection);
            return connection.HostPort > 0 && !string.IsNullOrEmpty(host) ? host + ":" + connection.HostPort : host;
        }

        public static void SetHostWithPort(Connection connection, string value)
        {
            int index = value == null ? -1 : value.LastIndexOf(':');
            if (index > 0 && value.IndexOf(':') == index && int.TryParse(value.Substring(index + 1), out int port))
            {
                SetHost(connection, value.Substring(0, index));
                if (SupportHost(connection))
                    connection.HostPort = port;
                return;
            }

            SetHost(connection, value);
        }

        public static string GetHostUserName(Connection connection)
        {
            return connection.HostUserName;
        }

        public static bool SetHostUserName(Connection connection, string value)
        {
            connection.HostUserName = value;
            return true;
        }

        public static string GetHostDomain(Connection connection)
        {
            return connection.HostDomain;
        }

        public static void SetHostDomain(Connection connection, string value)
        {
            connection.HostDomain = value;
        }

        public static string GetHostPassword(Connection connection)
        {
            return connection.HostPassword;
        }

        public static bool SetHostPassword(Connection connection, string value)
        {
            connection.HostPassword = value;
            return true;
        }

        public static string GetTypeID(GroupConnectionType groupType, string connectionSubType)
        {
            if (string.IsNullOrEmpty(connectionSubType))
                return groupType.ToString();

            return groupType + connectionSubType;
        }

        /// <summary>
        /// A folder shown only because entries name it becomes a folder of its own.
        /// </summary>
        public static void EnsureNonVirtualGroup(Connection connection)
        {
            if (connection != null && connection.ConnectionType == ConnectionType.Group)
                connection.GroupDetails.IsVirtual = false;
        }

        /// <summary>
        /// The folders an entry is kept in: its group names them separated by ';'.
        /// </summary>
        public static string[] GetMultiGroups(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
                return new string[0];

            return groupName.Split(new[] { MultiGroupSeparator }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        public static void SetMultiGroups(Connection currentConnection, string[] groupList)
        {
            currentConnection.Group = groupList == null ? null : string.Join(MultiGroupSeparator.ToString(), groupList);
        }

        /// <summary>
        /// Whether the group names more than one folder.
        /// </summary>
        public static bool IsCrossDepartment(string groupName)
        {
            return GetMultiGroups(groupName).Length > 1;
        }

        /// <summary>
        /// The folder names along a folder path (folders are separated by a backslash).
        /// </summary>
        public static string[] SplitGroup(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
                return new string[0];

            return groupName.Split(new[] { PathSeparator }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        public static string GetParentGroup(string group)
        {
            if (string.IsNullOrEmpty(group))
                return string.Empty;

            int index = group.TrimEnd(PathSeparator).LastIndexOf(PathSeparator);
            return index < 0 ? string.Empty : group.Substring(0, index);
        }

        public static void NormalizeGroup(Connection connection)
        {
            if (connection.ConnectionType == ConnectionType.Group && !string.IsNullOrEmpty(connection.Group))
                connection.Group = connection.Group.Trim(PathSeparator);
        }

        public static void DeleteMultiGroups(Connection connection, string groupMain)
        {
            connection.Groups = new[] { groupMain };
        }

        /// <summary>
        /// The folders above the entry, from the top one down to the nearest (the entry itself too when it is a
        /// folder and <paramref name="includeSelf"/> is set).
        /// </summary>
        public static Connection[] GetInheritedGroups(Connection connection, bool includeSelf, bool includeRoot)
        {
            var groups = new List<Connection>();
            string path = connection.GroupMain;
            while (!string.IsNullOrEmpty(path))
            {
                Connection group = ConnectionManager.FindConnectionGroup(path);
                if (group != null && (includeSelf || group != connection))
                    groups.Insert(0, group);

                path = GetParentGroup(path);
            }

            return groups.ToArray();
        }

        /// <summary>
        /// The folder entries along a folder path, from the top; a folder without an entry of its own is a null
        /// (with <paramref name="allowNull"/>) or a virtual folder.
        /// </summary>
        public static Connection[] SplitInGroupConnections(string groupName, bool allowNull, bool isPrivateVaultConnection = false)
        {
            var groups = new List<Connection>();
            string path = null;
            foreach (string name in SplitGroup(groupName))
            {
                path = path == null ? name : path + PathSeparator + name;
                groups.Add(ConnectionManager.FindConnectionGroup(path, allowNull));
            }

            return groups.ToArray();
        }

        private const char PathSeparator = '\\';

        private const char MultiGroupSeparator = ';';

        private static bool SupportHost(Connection connection)
        {
            GroupConnectionTypeDescriptor desc = Find(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType);
            return desc != null && desc.SupportHost;
        }

        /// <summary>
        /// True when the entry is a folder and the data source already holds a folder at the same path under another ID
        /// (under the same ID when matchID is set).
        /// </summary>
        public static bool IsDuplicate(Connection connection, bool matchID, bool ignoreCase)
        {
            if (connection == null || connection.ConnectionType != ConnectionType.Group)
            {
                return false;
            }

            var comparison = ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal;

            return System.Linq.Enumerable.Any(ConnectionManager.Connections, c => c.ConnectionType == ConnectionType.Group && (c.ID == connection.ID) == matchID
                && string.Equals(c.PathName, connection.PathName, comparison));
        }

        /// How many of the loaded folders are virtual.
        /// </summary>
        public static int VirtualGroupCount => System.Linq.Enumerable.Count(ConnectionManager.Connections, c => c.ConnectionType == ConnectionType.Group && c.GroupDetails.IsVirtual);
    }
}
