namespace Daldevel.RemoteDesktopManager
{
    public enum DataEntryAction
    {
        INTERACTION_REQUIRED
    }
}
