namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>An administration audit entry (a user, role, group or repository added, edited or deleted).</summary>
    public class LogAdministrationAuditInfo
    {
        public string Message { get; set; }

        public ConnectionLogMessage LogMessage { get; set; }

        public string Comment { get; set; }

        public System.DateTime StartDateTime { get; set; }

        public bool HandleException { get; set; } = true;

        public string Name { get; set; }

        public System.DateTime StartDateTimeUtc { get; set; }
    }
}
