namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>The team server's configuration, as its GetConfig page answers it (XML).</summary>
    public class WebServerInfo
    {
        public TwoFactorAuthenticationType[] AvailableAlternateTwoFactorTypes { get; set; }

        public int DatabaseVersion { get; set; }

        public string DomainName { get; set; }

        public bool Failed { get; set; }

        public bool Is2FATwilioActivated { get; set; }

        public bool LoginEmailEnabled { get; set; }

        public bool ProxyEnabled { get; set; }

        public bool SupportsCurrentUser2FASave { get; set; }

        public bool SupportsServerCacheReset { get; set; }

        public bool SupportsUserLicenceTypeMode { get; set; }

        public TwoFactorAuthenticationType TwoFactorDefault { get; set; }

        public TwoFactorUsageType TwoFactorUsageType { get; set; }

        public bool WindowsAuthenticationEnabled { get; set; }

        public bool SupportsEncryptedDuoFields { get; set; }

        public bool SupportsEntriesDeleteHistory { get; set; }

        public bool SupportsMarkAsClosedRunnings { get; set; }
    }
}
