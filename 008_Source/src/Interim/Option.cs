using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// The options the entry manager reads (Binaries/Services.Android/Business/Options/Option.cs holds them all).
    /// </summary>
    public class Option
    {
        private readonly List<string> excludedTypes = new List<string>();

        public SortableBindingList<BaseConnectionDataSource> DataSourceList { get; set; } = new SortableBindingList<BaseConnectionDataSource>();

        public BaseConnectionDataSource[] DataSources => DataSourceList.ToArray();

        public SortableBindingList<Connection> Templates { get; set; } = new SortableBindingList<Connection>();

        public bool AutoFocusTabOnItemSelect { get; set; }

        public int BatchOpenWaitInterval { get; set; }

        public bool ClearFilterOnOpenConnection { get; set; }

        public bool DefaultBrowserEmbedded { get; set; }

        public FtpApplication DefaultFtpApplication { get; set; }

        public WebBrowserApplication DefaultLogMeInApplication { get; set; }

        public bool DefaultOpenEmbedded { get; set; }

        public VNCType DefaultVNCApplication { get; set; }

        public WebBrowserApplication DefaultWebBrowserApplication { get; set; }

        public string DuplicateEntrySuffix { get; set; } = "- Copy";

        public bool MultiOpenConnectionWarning { get; set; }

        public int MultiOpenConnectionWarningCount { get; set; }

        public OfflineEngineType OfflineEngineType { get; set; }

        public ConnectionDisplayMode RDPDisplayMode { get; set; }

        public DisplayMonitor RDPDisplayMonitor { get; set; }

        public bool RDPOpenPromptCredentialHandleByHost { get; set; }

        public string RegistrationSerial { get; set; }

        public bool UseDefaultSort { get; set; } = true;

        public DebugLevel DebugLevel { get; set; }

        public bool IsDebugLevel(DebugLevel level)
        {
            return DebugLevel == level;
        }

        public bool IsExludedType(string id)
        {
            return excludedTypes.Contains(id);
        }

        public bool DisableMultiThreadLoading { get; set; }

        public Guid LastDataSourceGuid { get; set; }

        public bool UseDefaultRegistration { get; set; }

        public bool AutoLockOnIdle { get; set; }

        public bool AutoLockOnMinimize { get; set; }

        public bool AutoLockOnStandby { get; set; }

        public bool AutoLockOnWindowsLock { get; set; }

        public int AutoLockTimeOut { get; set; }

        public bool CheckForUpdateAtStartup { get; set; }

        public bool DisableAutoUpdate { get; set; }

        public bool DisableStackTrace { get; set; }

        public bool LoadCredentialsInSessions { get; set; }

        public int ProfilerLevel { get; set; }

        public bool IsProfilerLevel(ProfilerLevel level)
        {
            return ProfilerLevel != (int)RemoteDesktopManager.ProfilerLevel.NONE && (ProfilerLevel & (int)level) == (int)level;
        }

        public PrivateVaultGlobalAvailability PrivateVaultGlobalAvailability { get; set; } = PrivateVaultGlobalAvailability.ALLOW_ALL;

        public string RDMOUserName { get; set; } = string.Empty;

        public string RDMOPassword { get; set; }

        public bool PromptForCredentialsOnEmptyPrivateVaultSearchResult { get; set; }

        public CredentialEntryAction DefaultCredentialEntryAction { get; set; }

        public ConnectionDisplayMode DefaultDataEntryDisplayMode { get; set; }

        public string WakeOnLANBroadcastIPAddress { get; set; }

        public int WakeOnLanPort { get; set; } = 9;

        public bool DisableInternetCheck { get; set; }

        public string ErrorCompany { get; set; } = string.Empty;

        public string ErrorEmail { get; set; } = string.Empty;

        public string ErrorName { get; set; } = string.Empty;

        public bool RDMOAutomaticSignIn { get; set; }

        private string rdmoUrl;

        public string RDMOUrl
        {
            get => string.IsNullOrEmpty(rdmoUrl) ? "https://cloud.vendor.example" : rdmoUrl;
            set => rdmoUrl = value;
        }

        public string RegistrationEmail { get; set; } = string.Empty;

        public string RegistrationName { get; set; } = string.Empty;

        public string StandardRegistrationEmail { get; set; } = string.Empty;

        public SortableBindingList<string> QuickConnect { get; set; } = new SortableBindingList<string>();

        public int QuickConnectMaxItem { get; set; } = 10;

        public string QuickConnectPrefix { get; set; } = "Quick connect - ";

        public string DefaultPlayList { get; set; } = string.Empty;

        public bool PlayListConfirmationAtStartup { get; set; }

        public string CurrentLanguage { get; set; } = "en-US";

        public List<string> DeleteOnStartUp { get; set; } = new List<string>();

        public bool DisableOfflineMultiThread { get; set; }

        public bool EnableOfflineReadWriteLocks { get; set; }

        public System.Security.SecureString OfflinePassword { get; set; }

        public OfflineSecurity OfflineSecurity { get; set; }

        public bool PromptForOfflineAccess { get; set; }

        public bool CheckForServerAvailability { get; set; } = true;

        public bool DisableAnalytics { get; set; }

        public bool EnableActionQueue { get; set; }

        public int IsOnlineVPNPacketCount { get; set; } = 3;

        public int VPNExistingSessionWaitTime { get; set; } = 5;

        public int VPNOpenedDelay { get; set; }

        public ProxySettings DefaultProxy { get; set; } = new ProxySettings();

        public class ProxySettings
        {
            public string Address { get; set; } = string.Empty;

            public string BypassList { get; set; } = string.Empty;

            public bool BypassOnLocal { get; set; } = true;

            public string Domain { get; set; } = string.Empty;

            public string Password { get; set; } = string.Empty;

            public int Port { get; set; }

            public ProxySettingType ProxySettingType { get; set; } = ProxySettingType.IE_PROXY;

            public string UserName { get; set; } = string.Empty;

            public bool UseSpecificCredential { get; set; }
        }

        public int MRUMaxItem { get; set; } = 10;

        public List<CustomInstallationPath> CustomInstallationPathList { get; set; } = new List<CustomInstallationPath>();

        public CustomInstallationPath[] CustomInstallationPathArray => CustomInstallationPathList.ToArray();

        public List<CustomInstallationPath> ExecutableOverrideList { get; set; } = new List<CustomInstallationPath>();

        public CustomInstallationPath[] ExecutableOverrideArray => ExecutableOverrideList.ToArray();

        public class CustomInstallationPath
        {
            public string Name { get; set; }

            public string Path { get; set; }
        }

        public List<global::Services.Android.CertificateItem> InstalledCertificates { get; set; } = new List<global::Services.Android.CertificateItem>();

        public string DefaultSaveAsDocumentPath { get; set; } = string.Empty;

        public MissingAddOnDirective MissingAddOnDirective { get; set; } = MissingAddOnDirective.DONT_SAVE;

        public List<OptionGlobalAddOnSettings> AddOnGlobalSettingsList { get; set; } = new List<OptionGlobalAddOnSettings>();

        public OptionGlobalAddOnSettings FindGlobalAddOnSettings(Guid addOnId)
        {
            return AddOnGlobalSettingsList.FirstOrDefault(settings => settings.AddOnId == addOnId);
        }

        public string GetGlobalAddOnSettings(Guid addOnId)
        {
            return FindGlobalAddOnSettings(addOnId)?.Data;
        }

        public bool SaveGlobalAddOnSettings(Guid addOnId, string data)
        {
            OptionGlobalAddOnSettings settings = FindGlobalAddOnSettings(addOnId);

            if (settings == null)
            {
                AddOnGlobalSettingsList.Add(new OptionGlobalAddOnSettings(addOnId, data));
            }
            else
            {
                settings.Data = data;
            }

            return true;
        }

        public object GetProperty(string containerName, string propertyName)
        {
            return BusinessHelper.GetProperty(this, containerName, propertyName);
        }

        public bool SetProperty(string path, string propertyName, object value)
        {
            return BusinessHelper.SetProperty(this, path, propertyName, value);
        }

        public int ClearClipboardDelay { get; set; } = 10;

        public bool DisableCustomImages { get; set; }

        public bool AllowMultiInstance { get; set; }

        public bool DisableDragAndDrop { get; set; }

        public bool SynchronizerEnableExecution { get; set; } = true;

        public bool SynchronizerForceAutomaticRefresh { get; set; }

        public int SynchronizerAutomaticRefreshTimer { get; set; } = 60;
    }
}
