using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Names an opened session by its entry and data source.
    /// </summary>
    public class SessionID
    {
        public SessionID(Guid connectionID, string dataSourceID)
        {
            ConnectionID = connectionID;
            DataSourceID = dataSourceID ?? string.Empty;
        }

        public Guid ConnectionID { get; }

        public string DataSourceID { get; }

        public static SessionID FromConnection(Connection connection)
        {
            return new SessionID(connection.ID, connection.DataSourceID.ToString()) { ConnectionGroupMain = connection.GroupMain };
        }

        public override bool Equals(object obj)
        {
            var other = obj as SessionID;
            return other != null && other.ConnectionID == ConnectionID && string.Equals(other.DataSourceID, DataSourceID, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return ConnectionID.GetHashCode();
        }

        public string ConnectionGroupMain { get; private set; }
    }
}
