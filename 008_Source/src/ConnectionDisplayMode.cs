namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionDisplayMode
    {
        DEFAULT,
        EMBEDDED,
        Embedded,
        Popup,
        EmbeddedIntegrated,
        None,
        Undocked,
        External
    }
}
