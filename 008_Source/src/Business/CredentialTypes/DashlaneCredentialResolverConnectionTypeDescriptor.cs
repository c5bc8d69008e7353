namespace Daldevel.RemoteDesktopManager.Business
{
    public class DashlaneCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.Dashlane; }
        }

        public override string Name
        {
            get { return "Dashlane"; }
        }
    }
}
