namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogVPNClosedInfo : LogConnectionInfo
    {
    }
}
