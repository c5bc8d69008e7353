using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings a data source imposes on the application (policies, offline, messages).
    /// </summary>
    [Serializable]
    public class DataSourceSettings
    {
        public string DBID { get; set; }

        public bool AllowLocalSpecificSettings { get; set; } = true;

        public bool DisableLocalFavorites { get; set; }

        public bool DisablePrivateVault { get; set; }

        public string SystemMessage { get; set; }

        public bool DisableDataSourcePassword { get; set; }

        public bool ForceApplicationPasswordWindows { get; set; }

        public bool HideRegistration { get; set; }

        public DefaultBoolean AutoLockOnIdle { get; set; }

        public DefaultBoolean AutoLockOnWindowsLock { get; set; }

        public DefaultBoolean AutoLockOnStandby { get; set; }

        public DefaultBoolean AutoLockOnMinimize { get; set; }

        public int AutoLockTimeOut { get; set; }

        public bool ForceDataSourceTwoFactor { get; set; }

        public bool ForceApplicationGoogleAuthentification { get; set; }

        public bool LoadCredentialsInSessions { get; set; }

        public bool DisableAutoUpdate { get; set; }

        public bool DisableStackTrace { get; set; }

        public string SecurityProviderName { get; set; }

        public bool AllowAccessAndroidRDM { get; set; } = true;

        public bool AllowAccessAndroidPVM { get; set; } = true;

        public string MaximalMacVersionMessage { get; set; }

        public OfflineMode OfflineMode { get; set; }

        public string SecurityProviderSettings { get; set; }

        public string Serial { get; set; }

        public bool DisableRdmAgentAndJump { get; set; }

        public string[] ExcludedTypes { get; set; } = new string[0];

        public bool IsExludedType(string typeID)
        {
            return Array.IndexOf(ExcludedTypes, typeID) >= 0;
        }

        public bool AllowAttachments { get; set; }

        public bool AllowClipboardPassword { get; set; }

        public bool AllowConnectionLogs { get; set; }

        public bool AllowConnectionStates { get; set; }

        public bool AllowCredentialRepositoryInPrivateVault { get; set; }

        public bool AllowLogCommentsEditing { get; set; }

        public bool AllowOfflineCaching { get; set; }

        public bool AllowOfflineEdit { get; set; }

        public bool AllowOfflineMode { get; set; }

        public bool AllowRevealPassword { get; set; }

        public bool AllowSendKeyPassword { get; set; }

        public bool AllowUserSpecificSettings { get; set; }

        public bool AllowVirtualGroups { get; set; }

        public string CheckMinimalVersion { get; set; }

        public bool ConnectionUnsafePassword { get; set; }

        public bool DisableDragAndDrop { get; set; }

        public bool DisableLocalPassword { get; set; }

        public bool DisablePasswordVariable { get; set; }

        public bool DisableSharedFavorites { get; set; }

        public bool DisableSharedPassword { get; set; }

        public bool DisableToolPassword { get; set; }

        public bool DisableUserSpecificSettingsPassword { get; set; }

        public bool EnableConnectionAfterExpiration { get; set; }

        public bool EnableSynchronizationByNonAdministrators { get; set; }

        public int OfflineModeExpiration { get; set; }

        public string PVMInstallerPath { get; set; }

        public string PVMMinimalVersion { get; set; }

        public bool PasswordClipboard { get; set; }

        public bool PasswordHistory { get; set; }

        public PromptForOfflinePassword PromptForOfflinePassword { get; set; }

        public string RDMInstallerPath { get; set; }

        public string RDMMinimalVersion { get; set; }

        public string JumpSerial { get; set; }

        public DefaultBoolean AllowSubConnection { get; set; }

        public bool IsLockedDownByDefault { get; set; }

        public bool AllowSharedTemplates { get; set; } = true;

        public bool AllowLocalTemplates { get; set; } = true;

        public bool AllowLocalPasswordTemplates { get; set; } = true;

        public bool AllowSharedPasswordTemplates { get; set; } = true;

        public string DefaultPasswordTemplate { get; set; }

        public List<PasswordConfiguration> PasswordConfigurationTemplates { get; set; } = new List<PasswordConfiguration>();

        public List<PasswordComplexity> PasswordComplexities { get; set; } = new List<PasswordComplexity>();

        public PasswordComplexityUsage PasswordComplexityUsage { get; set; }

        public TwoFactorAuthenticationType DefaultTwoFactorAuthentication { get; set; }

        public TimeBasedUsageSettings TimeBasedUsage { get; set; } = new TimeBasedUsageSettings();

        public TimeBasedUsageSettings ToTimeBasedUsageSettings()
        {
            return TimeBasedUsage;
        }
    }
}
