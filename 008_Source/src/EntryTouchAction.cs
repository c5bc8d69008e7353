namespace Daldevel.RemoteDesktopManager
{
    public enum EntryTouchAction
    {
        DoubleClick
    }
}
