namespace Daldevel.RemoteDesktopManager
{
    public enum WaitProgressMode
    {
        Normal
    }
}
