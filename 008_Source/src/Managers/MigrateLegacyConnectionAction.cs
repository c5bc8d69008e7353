using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The migration of entries saved before data version 1: group paths lose their leading and trailing separators.
    /// </summary>
    public class MigrateLegacyConnectionAction : MigrateConnectionAction
    {
        public override bool Migrate(Connection connection)
        {
            var group = connection.Group;
            GroupConnectionTypeManager.NormalizeGroup(connection);
            return connection.Group != group;
        }
    }
}
