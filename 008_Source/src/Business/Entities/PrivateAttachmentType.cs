namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>The kinds of an entry's private (per-user) attachments.</summary>
    public enum PrivateAttachmentType
    {
        None,
        Attachment,
        Embedded
    }
}
