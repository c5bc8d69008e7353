namespace Daldevel.RemoteDesktopManager
{
    public enum FtpApplication
    {
        FILEZILLA
    }
}
