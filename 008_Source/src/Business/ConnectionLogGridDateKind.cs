namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ConnectionLogGridDateKind
    {
        CREATION_DATE
    }
}
