namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogConnectionOpenedInfo
    {
    }
}
