namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public enum SaveRoleElement
    {
        All,
    }
}
