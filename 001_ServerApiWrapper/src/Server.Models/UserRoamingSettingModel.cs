namespace Daldevel.Server.Models
{
    public class UserRoamingSettingModel
    {
    }
}
