namespace Daldevel.RemoteDesktopManager
{
    public enum SessionPointerSizeMode
    {
        Small
    }
}
