namespace Daldevel.RemoteDesktopManager
{
    public enum DateFilter
    {
        ALL,
        TODAY
    }
}
