namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>An attachment as the team server's data calls carry it.</summary>
    public class RDMOAttachmentItem : AttachmentItemEntity
    {

        public long FileSize { get => Size; set => Size = value; }
    }
}
