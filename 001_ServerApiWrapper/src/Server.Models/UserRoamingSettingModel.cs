namespace Daldevel.Server.Models
{
    public class UserRoamingSettingModel
    {

        public string CacheID { get; set; }

        public string Setting { get; set; }

        public Daldevel.RemoteDesktopManager.Business.Entities.UserRoamingSettingType SettingType { get; set; }
    }
}
