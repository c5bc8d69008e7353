namespace Daldevel.RemoteDesktopManager.Business
{
    public enum BeforeConnectionPowerOnMode
    {
        None,
        WakeOnLan
    }
}
