namespace Daldevel.RemoteDesktopManager
{
    public enum ItemTypeEnum
    {
        PASSWORD,
        RDP
    }
}
