namespace Daldevel.RemoteDesktopManager.Business
{
    public class GroupInfoRow
    {
    }
}
