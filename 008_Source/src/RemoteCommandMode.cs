namespace Daldevel.RemoteDesktopManager
{
    public enum RemoteCommandMode
    {
        JUST_MY_COMMAND,
        None
    }
}
