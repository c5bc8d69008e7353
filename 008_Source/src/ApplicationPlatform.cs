namespace Daldevel.RemoteDesktopManager
{
    public enum ApplicationPlatform
    {
        Android
    }
}
