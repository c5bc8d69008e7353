namespace Daldevel.RemoteDesktopManager
{
    public enum FilterLocation
    {
        IN_THE_FILTER_SECTION
    }
}
