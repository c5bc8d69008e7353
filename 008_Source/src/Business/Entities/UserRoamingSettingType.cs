namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public enum UserRoamingSettingType
    {
        Favorites,
    }
}
