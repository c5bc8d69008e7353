namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>A role as the server lists it.</summary>
    public class RoleInfoEntity : RoleEntity
    {
    }
}
