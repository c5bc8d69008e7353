namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public enum ServerUserType
    {
        Undefined,
        Database,
        Windows,
        SqlServer,
        ActiveDirectory,
        AD = ActiveDirectory,
        WindowsLogin = Windows,
        SQLLogin = SqlServer,
        IdentityManagement = ActiveDirectory + 1,
        Password,
        Basic,
    }
}
