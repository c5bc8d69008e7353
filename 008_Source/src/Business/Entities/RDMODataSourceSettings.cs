namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>The data source's settings with its entries, as the team server's load call answers them.</summary>
    public class RDMODataSourceSettings : DataSourceSettingsEntity
    {
        public bool AllowAttachments { get; set; }

        public bool AllowClipboardPassword { get; set; }

        public bool AllowConnectionLogs { get; set; }

        public bool AllowConnectionStates { get; set; }

        public bool AllowCredentialRepositoryInPrivateVault { get; set; }

        public bool AllowLocalSpecificSettings { get; set; }

        public bool AllowLogCommentsEditing { get; set; }

        public bool AllowOfflineCaching { get; set; }

        public bool AllowOfflineEdit { get; set; }

        public bool AllowOfflineMode { get; set; }

        public bool AllowRevealPassword { get; set; }

        public bool AllowSendKeyPassword { get; set; }

        public bool AllowUserSpecificSettings { get; set; }

        public DefaultBoolean AutoLockOnIdle { get; set; }

        public DefaultBoolean AutoLockOnMinimize { get; set; }

        public int AutoLockTimeOut { get; set; }

        public string CheckMinimalVersion { get; set; }


        public bool ConnectionUnsafePassword { get; set; }

        public string DBID { get; set; }

        public bool DisableAutoUpdate { get; set; }

        public bool DisableDataSourcePassword { get; set; }

        public bool DisableDragAndDrop { get; set; }

        public bool DisableLocalPassword { get; set; }

        public bool DisablePasswordVariable { get; set; }

        public bool DisablePrivateVault { get; set; }

        public bool DisableSharedFavorites { get; set; }

        public bool DisableSharedPassword { get; set; }

        public bool DisableToolPassword { get; set; }

        public bool DisableUserSpecificSettingsPassword { get; set; }

        public bool EnableConnectionAfterExpiration { get; set; }

        public bool EnableSynchronizationByNonAdministrators { get; set; }

        public string[] ExcludedTypes { get; set; }

        public bool ForceApplicationPasswordWindows { get; set; }

        public bool HideRegistration { get; set; }

        public bool IncludeConnections { get; set; }



        public int OfflineModeExpiration { get; set; }

        public string PVMInstallerPath { get; set; }

        public string PVMMinimalVersion { get; set; }

        public bool PasswordClipboard { get; set; }

        public bool PasswordHistory { get; set; }

        public PromptForOfflinePassword PromptForOfflinePassword { get; set; }

        public string RDMInstallerPath { get; set; }

        public string RDMMinimalVersion { get; set; }


        public string SecurityProviderName { get; set; }

        public string SecurityProviderSettings { get; set; }

        public string Serial { get; set; }


        public string SystemMessage { get; set; }

        public bool DisableRdmAgentAndJump { get; set; }

        public string JumpSerial { get; set; }

        /// <summary>
        /// The entries as record types; the answer's entries (read into the base list) are turned once on the first read.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public new RDMOConnectionInfo[] Connections
        {
            get => base.Connections as RDMOConnectionInfo[] ?? (RDMOConnectionInfo[])(base.Connections = base.Connections.ToRDMOs());
            set => base.Connections = value;
        }
    }
}
