namespace Daldevel.RemoteDesktopManager.Business
{
    public class TeamPassCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.TeamPassCredentialResolver; }
        }

        public override string Name
        {
            get { return "TeamPass"; }
        }
    }
}
