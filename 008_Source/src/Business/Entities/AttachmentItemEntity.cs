namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>An attachment record of the team server's data calls.</summary>
    public class AttachmentItemEntity : AttachmentItem
    {
        public AttachmentItem ToAttachmentItem()
        {
            return this;
        }
    }
}
