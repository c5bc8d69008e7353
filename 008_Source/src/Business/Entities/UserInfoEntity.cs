namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>A user as the server lists it.</summary>
    public class UserInfoEntity : UserEntity
    {
    }
}
