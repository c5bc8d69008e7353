namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DataEntryType
    {
        Credentials
    }
}
