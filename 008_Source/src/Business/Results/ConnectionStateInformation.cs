namespace Daldevel.RemoteDesktopManager.Business.Results
{
    public class ConnectionStateInformation
    {
    }
}
