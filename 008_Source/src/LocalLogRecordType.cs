namespace Daldevel.RemoteDesktopManager
{
    public enum LocalLogRecordType
    {
        ALL,
        ERROR_AND_FATAL
    }
}
