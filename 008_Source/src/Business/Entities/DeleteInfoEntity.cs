namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class DeleteInfoEntity : BaseResultEntity
    {
    }
}
