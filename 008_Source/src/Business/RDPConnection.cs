namespace Daldevel.RemoteDesktopManager.Business
{
    public class RDPConnection
    {
        public string Domain { get; set; }

        public string GatewayCredentialConnectionID { get; set; }

        public string GatewayPrivateVaultSearchString { get; set; }

        public RDPGatewayProfileUsageMethod GatewayProfileUsageMethod { get; set; }

        public RDPGatewayUsageMethod GatewayUsageMethod { get; set; }

        public bool NetworkLevelAuthentication { get; set; }

        public bool PingForGateway { get; set; }

        public bool RedirectDirectX { get; set; }

        public string UserName { get; set; }

        public RDPVideoPlaybackMode VideoPlaybackMode { get; set; }

        public string GatewayPersonalConnectionID { get; set; }

        public string GatewayCredentialDynamicValue { get; set; }

        public string GatewayCredentialConnectionGroup { get; set; }

        public string GatewayUserName { get; set; }

        public string GatewayDomain { get; set; }

        public string GatewayPassword { get; set; }

        public string GatewayHostname { get; set; }

        public string AlternateFullAddress { get; set; }

        public bool AudioCaptureRedirectionMode { get; set; }

        public int AzureInstanceID { get; set; }

        public string AzureRoleName { get; set; }

        public bool BandWidthAutoDetect { get; set; }

        public bool BarPinned { get; set; } = true;

        public bool Compression { get; set; } = true;

        public RDPNetworkConnectionType ConnectionType { get; set; }

        public DefaultBoolean EnableCredSSPSupport { get; set; }

        public string GatewayAccessToken { get; set; }

        public RDPGatewayCredentialsSource GatewayCredentialsSource { get; set; }

        public string LoadBalanceInfo { get; set; }

        public bool MultiMonitors { get; set; }

        public bool NetworkAutoDetect { get; set; }

        public bool PromptCredentialOnce { get; set; }

        public RDPType RDPType { get; set; }

        public bool RemoteApp { get; set; }

        public string RemoteApplicationCmdLine { get; set; }

        public string RemoteApplicationProgram { get; set; }

        public RDPScreenSizingMode ScreenSizingMode { get; set; }

        public bool UseRedirectionServerName { get; set; }

        public string WorkspaceId { get; set; }

        public string Winposstr { get; set; }

    }
}
