namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogConnectionClosedInfo
    {
    }
}
