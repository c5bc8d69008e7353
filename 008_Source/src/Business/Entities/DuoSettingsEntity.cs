namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class DuoSettingsEntity
    {
        public string IntegrationKey { get; set; }
        public string SecretKey { get; set; }
        public string ApiHostname { get; set; }
        public string DuoUsername { get; set; }
    }
}
