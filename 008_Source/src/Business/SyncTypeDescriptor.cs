namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A kind of synchronizer: it reads the entries a source holds and tells which to add, move or delete.
    /// </summary>
    public abstract class SyncTypeDescriptor : BaseConnectionTypeDescriptor
    {
        public abstract SyncConnectionType ConnectionType { get; }

        public override object TypeValue => ConnectionType;

        public abstract void Sync(SyncConnectionResult result, Connection connection);
    }
}
