namespace Daldevel.RemoteDesktopManager
{
    public enum ShortcutOverlayMode
    {
        OFF
    }
}
