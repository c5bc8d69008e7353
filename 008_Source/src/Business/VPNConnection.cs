namespace Daldevel.RemoteDesktopManager.Business
{
    public class VPNConnection
    {
        public VPNApplication Application { get; set; }

        public bool AutoClose { get; set; }

        public VPNCloseMode CloseMode { get; set; }

        public string DetectNetworkAdapterName { get; set; }

        public bool Enabled { get; set; }

        public string ExistingGatewayID { get; set; }

        public string ExistingSessionID { get; set; }

        public VPNMode Mode { get; set; }

        public string PrivateVaultSearchString { get; set; }

        public string VPNCredentialConnectionID { get; set; }

        public string VPNGroupName { get; set; }

        public string PersonalConnectionID { get; set; }

        public string ApplicationSubType { get; set; }

        public string CredentialDynamicValue { get; set; }

        public string CredentialConnectionGroup { get; set; }

        public VPNConnection Clone()
        {
            return (VPNConnection)MemberwiseClone();
        }

        public bool UseAdapterToDetectOpened { get; set; }
    }
}
