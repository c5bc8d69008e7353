namespace Daldevel.RemoteDesktopManager
{
    public enum PingConnectionMode
    {
        ONLY_SELECTED_CONNECTION,
        Disabled
    }
}
