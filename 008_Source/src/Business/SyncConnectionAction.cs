using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The entries one synchronizer found new, moved away from its source, or gone.
    /// </summary>
    public class SyncConnectionAction
    {
        public SyncConnectionAction(Connection source)
        {
            Source = source;
        }

        public Connection Source { get; }

        public List<Connection> NewConnections { get; } = new List<Connection>();

        public List<Connection> MovedConnections { get; } = new List<Connection>();

        public List<Connection> DeletedConnections { get; } = new List<Connection>();
    }
}
