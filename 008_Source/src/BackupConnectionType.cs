namespace Daldevel.RemoteDesktopManager
{
    public enum BackupConnectionType
    {
        None,
        Online
    }
}
