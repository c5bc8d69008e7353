namespace Daldevel.RemoteDesktopManager.Business
{
    public enum AllowOffline
    {
        Default,
        Connect,
        Disabled
    }
}
