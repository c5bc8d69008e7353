namespace Daldevel.RemoteDesktopManager
{
    public enum OfflineSecurity
    {
        NO_ENCRYPTION,
        Password
    }
}
