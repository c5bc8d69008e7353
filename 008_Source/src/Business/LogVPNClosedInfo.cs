namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogVPNClosedInfo
    {

        public string Comment { get; set; }

        public Connection Connection { get; set; }

        public string Message { get; set; }

        public System.DateTime StartDateTime { get; set; }

        public System.DateTime? EndDateTime { get; set; }

        public System.DateTime StartDateTimeUtc { get; set; }

        public System.DateTime? EndDateTimeUtc { get; set; }

        public bool HandleException { get; set; } = true;
    }
}
