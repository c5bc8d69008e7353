namespace Daldevel.RemoteDesktopManager
{
    public enum PrivateKeyType
    {
        None,
        File,
        PrivateKeyData
    }
}
