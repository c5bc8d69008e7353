namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionDisplayMode
    {
        DEFAULT,
        EMBEDDED,
        EmbeddedIntegrated,
        None
    }
}
