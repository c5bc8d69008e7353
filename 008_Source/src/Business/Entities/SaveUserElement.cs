namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public enum SaveUserElement
    {
        All,
    }
}
