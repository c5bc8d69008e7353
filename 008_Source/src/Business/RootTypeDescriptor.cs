namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Root entry type.
    /// </summary>
    public class RootTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.RootConnection;

        public override string Name => "Root";

        public override bool SupportCredentials => false;

        public override bool SupportOpen => false;
    }
}
