namespace Daldevel.RemoteDesktopManager.Business
{
    public class TrueKeyCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.TrueKey; }
        }

        public override string Name
        {
            get { return "True Key"; }
        }
    }
}
