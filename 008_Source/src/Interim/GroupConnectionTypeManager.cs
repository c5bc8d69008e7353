using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The registry of GroupConnectionType entry types (Managers/GroupConnectionTypeManager.cs holds the full registry).
    /// </summary>
    public static class GroupConnectionTypeManager
    {
        public static GroupConnectionTypeDescriptor[] Descriptors { get; } = Enum.GetValues(typeof(GroupConnectionType)).Cast<GroupConnectionType>().Select(t => new GroupConnectionTypeDescriptor(t, t.ToString())).ToArray();

        public static void NormalizeGroup(Connection connection)
        {
            if (connection.ConnectionType == ConnectionType.Group && !string.IsNullOrEmpty(connection.Group))
            {
                connection.Group = connection.Group.Trim('\\');
            }
        }

        public static void EnsureNonVirtualGroup(Connection connection)
        {
            connection.GroupDetails.IsVirtual = false;
        }

        public static void DeleteMultiGroups(Connection connection, string groupMain)
        {
            connection.Groups = new[] { groupMain };
        }

        public static IEnumerable<Connection> GetInheritedGroups(Connection connection, bool includeSelf, bool includeRoot)
        {
            var groups = new List<Connection>();
            var path = connection.GroupMain;
            while (!string.IsNullOrEmpty(path))
            {
                var group = ConnectionManager.FindConnectionGroup(path);
                if (group != null && (includeSelf || group != connection))
                {
                    groups.Add(group);
                }

                var index = path.LastIndexOf('\\');
                path = index > 0 ? path.Substring(0, index) : null;
            }

            return groups;
        }
    }
}
