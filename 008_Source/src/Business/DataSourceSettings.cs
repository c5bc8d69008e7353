using System;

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
    }
}
