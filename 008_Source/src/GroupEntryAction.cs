namespace Daldevel.RemoteDesktopManager
{
    public enum GroupEntryAction
    {
        VIEW_GROUP
    }
}
