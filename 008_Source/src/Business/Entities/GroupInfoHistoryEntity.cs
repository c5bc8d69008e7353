namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class GroupInfoHistoryEntity
    {
    }
}
