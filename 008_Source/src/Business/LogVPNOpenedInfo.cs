namespace Daldevel.RemoteDesktopManager.Business
{
    public class LogVPNOpenedInfo
    {

        public string Comment { get; set; }

        public Connection Connection { get; set; }

        public string Message { get; set; }

        public System.DateTime StartDateTime { get; set; }

        public System.DateTime StartDateTimeUtc { get; set; }

        public bool HandleException { get; set; } = true;
    }
}
