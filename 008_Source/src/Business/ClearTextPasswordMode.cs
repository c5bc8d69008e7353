namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ClearTextPasswordMode
    {
        Empty,
        DecryptPassword,
        QueryPasswordList
    }
}
