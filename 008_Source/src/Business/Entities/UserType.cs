namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// What a row of a data source's user tables stands for: a user or a role.
    /// </summary>
    public enum UserType
    {
        User = 0,
        Role = 1
    }
}
