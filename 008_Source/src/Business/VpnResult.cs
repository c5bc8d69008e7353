namespace Daldevel.RemoteDesktopManager.Business
{
    public class VpnResult
    {
    }
}
