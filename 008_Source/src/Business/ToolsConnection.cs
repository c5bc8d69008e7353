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

        public SessionToolConnectionType ConnectionType { get; set; }

        public string ConnectionSubType { get; set; }

        public string UserName { get; set; }

        public string Domain { get; set; }

        public string Password { get; set; }

        public string PersonalConnectionID { get; set; }

        public string CredentialDynamicValue { get; set; }

        public string CredentialConnectionGroup { get; set; }

        public ApplicationToolConnectionType ApplicationToolConnectionType { get; set; }
    }
}
