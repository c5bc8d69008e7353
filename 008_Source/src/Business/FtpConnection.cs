namespace Daldevel.RemoteDesktopManager.Business
{
    public class FtpConnection
    {
        public FtpApplication Application { get; set; }
    }
}
