namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Document entry type.
    /// </summary>
    public class ConnectionDocumentTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Document;

        public override string Name => "Document";

        public override bool SupportCredentials => false;

        public override bool SupportOpen => false;
    }
}
