namespace Daldevel.RemoteDesktopManager
{
    public enum GroupDashboardDisplayMode
    {
        NORMAL
    }
}
