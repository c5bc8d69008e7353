using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The group entries among a list of entries.
    /// </summary>
    public static class GroupConnectionManager
    {
        public static List<Connection> GetConnectionGroupList(Connection[] connections, bool showCredentialGroupOnly = false, bool loadCredentialsInSessions = true)
        {
            var groups = connections.Where(c => c.ConnectionType == ConnectionType.Group);
            if (showCredentialGroupOnly)
            {
                var credentials = connections.Where(c => c.ConnectionType == ConnectionType.Credential).ToArray();
                groups = groups.Where(g => credentials.Any(c => IsInGroup(c, g.Group)));
            }

            return groups.OrderBy(g => g.Group).ToList();
        }

        public static Connection[] GetAvailableGroups(Connection[] allConnections, Connection includeConnection)
        {
            var groups = allConnections.Where(c => c.ConnectionType == ConnectionType.Group).ToList();
            if (includeConnection != null && !groups.Contains(includeConnection))
            {
                groups.Add(includeConnection);
            }

            return groups.OrderBy(g => g.Group).ToArray();
        }

        private static bool IsInGroup(Connection connection, string group)
        {
            return connection.Groups.Any(g => g == group || g.StartsWith(group + "\\"));
        }
    }
}
