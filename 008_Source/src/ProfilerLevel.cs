namespace Daldevel.RemoteDesktopManager
{
    public enum ProfilerLevel
    {
        NONE
    }
}
