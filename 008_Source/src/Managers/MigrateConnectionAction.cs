using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The migration of the entries to one data version; this first version changes nothing.
    /// </summary>
    public class MigrateConnectionAction
    {
        public virtual bool Migrate(Connection connection)
        {
            return false;
        }

        /// <summary>
        /// Migrates the entries of the data source and saves those that changed.
        /// </summary>
        public bool Migrate(Connection[] connections)
        {
            var changed = false;
            foreach (var connection in connections)
            {
                if (Migrate(connection))
                {
                    ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection);
                    changed = true;
                }
            }

            return changed;
        }
    }
}
