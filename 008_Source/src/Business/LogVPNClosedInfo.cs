namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogVPNClosedInfo : LogConnectionInfo
    {
        public System.DateTime StartDateTimeUtc { get; set; }

        public System.DateTime? EndDateTimeUtc { get; set; }

        public bool HandleException { get; set; } = true;
    }
}
