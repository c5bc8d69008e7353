namespace Daldevel.RemoteDesktopManager.Business
{
    public class ToolsConnection
    {
        public string CredentialConnectionID { get; set; }

        public CredentialsConnection ILOCredentials { get; set; } = new CredentialsConnection();

        public string IntelAMTCredentialConnectionID { get; set; }

        public bool IntelAMTIsSupported { get; set; }

        public string IntelAMTKVMCredentialConnectionID { get; set; }

        public CredentialsConnection SpiceworksCredentials { get; set; } = new CredentialsConnection();
    }
}
