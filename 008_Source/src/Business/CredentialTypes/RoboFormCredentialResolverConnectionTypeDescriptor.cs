namespace Daldevel.RemoteDesktopManager.Business
{
    public class RoboFormCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.RoboForm; }
        }

        public override string Name
        {
            get { return "RoboForm"; }
        }
    }
}
