namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>An activity-log entry about an entry whose attachments changed.</summary>
    public class LogConnectionAttachmentUpdatedInfo : LogConnectionInfo
    {
    }
}
