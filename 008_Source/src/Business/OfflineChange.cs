namespace Daldevel.RemoteDesktopManager.Business
{
    public class OfflineChange
    {
    }
}
