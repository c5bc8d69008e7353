namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Synchronizer entry type.
    /// </summary>
    public class ConnectionSyncTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Sync;

        public override string Name => "Synchronizer";

        public override bool SupportCredentials => false;

        public override bool SupportOpen => false;
    }
}
