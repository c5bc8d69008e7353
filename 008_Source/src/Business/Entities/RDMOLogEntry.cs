namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// An activity log entry of an online data source.
    /// </summary>
    public class RDMOLogEntry : LogEntryEntity
    {
        public LogEntryEntity ToLogEntryEntity()
        {
            return this;
        }
    }
}
