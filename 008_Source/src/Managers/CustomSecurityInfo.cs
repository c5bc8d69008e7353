using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The security state loaded for the selected data source.
    /// </summary>
    public class CustomSecurityInfo : Business.Entities.CustomSecurity
    {
        public bool Invalidated { get; set; }

        public OfflineMode OfflineMode { get; set; }

        public DataSourceUserSettings UserSettings { get; set; } = new DataSourceUserSettings();

        public string UserSettingsValue { get; set; }

        public string ToXml()
        {
            return SerializationManager.SaveObjectToString(this);
        }

        public string UserOverrides { get; set; }
    }
}
