namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Database Query tool entry type.
    /// </summary>
    public class DatabaseQuerySessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override SessionToolConnectionType ConnectionType => SessionToolConnectionType.DatabaseQuery;

        public override string Name => "Database Query";
    }
}
