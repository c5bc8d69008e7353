namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataPrivateKey
    {
    }
}
