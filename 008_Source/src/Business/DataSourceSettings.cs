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
    }
}
