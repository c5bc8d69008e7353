namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogVPNOpenedInfo : LogConnectionInfo
    {
    }
}
