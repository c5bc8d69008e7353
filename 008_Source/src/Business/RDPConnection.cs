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

        public RDPType RDPType { get; set; }
    }
}
