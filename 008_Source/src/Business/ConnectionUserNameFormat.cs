namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ConnectionUserNameFormat
    {
        None,
        Automatic
    }
}
