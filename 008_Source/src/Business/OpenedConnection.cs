namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A connection that is open: its name and the entry it was opened for.
    /// </summary>
    public class OpenedConnection
    {
        public OpenedConnection(string name, Connection connection)
        {
            Name = name;
            Connection = connection;
        }

        public Connection Connection { get; }

        public string Name { get; }
    }
}
