namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Contact entry type.
    /// </summary>
    public class ContactDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Contact;

        public override string Name => "Contact";

        public override bool SupportCredentials => false;

        public override bool SupportOpen => false;
    }
}
