namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Database entry type.
    /// </summary>
    public class DatabaseConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Database;

        public override string Name => "Database";
    }
}
