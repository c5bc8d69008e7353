namespace Daldevel.RemoteDesktopManager
{
    public enum LocalLogType
    {
        Information,
        Warning,
        Error,
        Fatal
    }
}
