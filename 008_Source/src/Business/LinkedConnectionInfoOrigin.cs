namespace Daldevel.RemoteDesktopManager.Business
{
    public enum LinkedConnectionInfoOrigin
    {
        ConnectionLinkedConnection,
        ConnectionLinkedConnectionOverride,
        PrivateConnectionLinkedConnection
    }
}
