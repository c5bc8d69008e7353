namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ConnectionLogCloseMode
    {
        None,
        AddOn
    }
}
