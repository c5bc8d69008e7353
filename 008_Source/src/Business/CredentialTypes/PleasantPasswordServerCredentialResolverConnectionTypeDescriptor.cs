namespace Daldevel.RemoteDesktopManager.Business
{
    public class PleasantPasswordServerCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.PleasantPasswordServer; }
        }

        public override string Name
        {
            get { return "Pleasant Password Server"; }
        }
    }
}
