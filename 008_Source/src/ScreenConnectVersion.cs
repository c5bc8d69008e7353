namespace Daldevel.RemoteDesktopManager
{
    public enum ScreenConnectVersion
    {
        V6_WINDOWS_1
    }
}
