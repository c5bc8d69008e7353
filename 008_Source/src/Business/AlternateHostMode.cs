namespace Daldevel.RemoteDesktopManager.Business
{
    public enum AlternateHostMode
    {
        AlternateHost,
        AllowUserToSelect,
        SelectOnlineHost,
        SelectOnlineHostFast
    }
}
