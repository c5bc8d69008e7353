namespace Daldevel.RemoteDesktopManager
{
    public enum AllConnectionView
    {
        Detail,
        Icon,
        List
    }
}
