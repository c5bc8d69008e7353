namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The parts of an entry that its serialized form does not carry, kept to be put back on a copy made from it.
    /// </summary>
    public class ConnectionSubData
    {
        private readonly Connection parent;
        private readonly EmbeddedDataInfo embeddedDataInfo;
        private readonly string clearTextPassword;

        public ConnectionSubData(Connection connection)
        {
            parent = connection.Parent;
            embeddedDataInfo = connection.EmbeddedDataInfo;
            clearTextPassword = connection.ClearTextPassword;
        }

        public void Restore(Connection connection)
        {
            connection.Parent = parent;
            connection.EmbeddedDataInfo = embeddedDataInfo;
            connection.ClearTextPassword = clearTextPassword;
        }
    }
}
