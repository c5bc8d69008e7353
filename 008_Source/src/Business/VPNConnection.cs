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

        public string VPNName { get; set; }

        public string PingCustomHost { get; set; }

        public int PingCustomPort { get; set; }

        public bool UseDynamicPort { get; set; }

        public bool GoOfflineOnConnect { get; set; }

        public bool GoOnlineOnDisconnect { get; set; }

        public int CloseConnectionAfterTime { get; set; }

        public VPNConnectionWaitType VPNConnectionWaitType { get; set; }

        public int ExistingSessionWaitTime { get; set; } = -1;

        public bool UseAdapterToDetectOpened { get; set; }

        public string UserName { get; set; }

        public string Domain { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Whether a VPN is opened before the entry.
        /// </summary>
        public bool UseVPN()
        {
            return Enabled && Mode != VPNMode.None;
        }

        public VPNConnection Clone()
        {
            return (VPNConnection)MemberwiseClone();
        }
    }
}
