namespace Daldevel.RemoteDesktopManager
{
    public enum ScreenSize
    {
        SIZE_800_600,
        CUSTOM
    }
}
