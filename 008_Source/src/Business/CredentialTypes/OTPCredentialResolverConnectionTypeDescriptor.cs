namespace Daldevel.RemoteDesktopManager.Business
{
    public class OTPCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override CredentialResolverConnectionType ConnectionType
        {
            get { return CredentialResolverConnectionType.OTP; }
        }

        public override string Name
        {
            get { return "One-Time Password"; }
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentials)
        {
            return new DefaultCredentialResolver(credentials);
        }
    }
}
