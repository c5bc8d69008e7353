namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Credential Entry entry type.
    /// </summary>
    public class CredentialTypeDescriptor : ConnectionTypeDescriptor
    {
        public override ConnectionType ConnectionType => ConnectionType.Credential;

        public override string Name => "Credential Entry";

        public override bool SupportCredentials => false;

        public override bool SupportOpen => false;
    }
}
