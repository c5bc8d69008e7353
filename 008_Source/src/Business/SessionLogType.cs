namespace Daldevel.RemoteDesktopManager.Business
{
    public enum SessionLogType
    {
        Terminated
    }
}
