namespace Daldevel.RemoteDesktopManager.Business
{
    public enum SessionCachingType
    {
        None,
        RamCache,
        IntelligentCache,
        Intelligent,
        IntelligentCaching,
    }
}
