using Daldevel.RemoteDesktopManager.Business.Entities;
using System.IO;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class AttachmentSubDataSource : SubDataSource
    {
        public AttachmentSubDataSource(BaseConnectionDataSource parent) : base(parent)
        {
        }

        public virtual void SaveAttachment(AttachmentItem attachmentItem, string fileName, byte[] data)
        {
        }

        public void SaveAttachment(AttachmentItem attachmentItem, string sourceFile)
        {
            SaveAttachment(attachmentItem, Path.GetFileName(sourceFile), File.ReadAllBytes(sourceFile));
        }

        public virtual void DeleteAttachment(AttachmentItem attachmentItem)
        {
        }

        public AttachmentSubDataSource()
        {
        }

        public virtual void DeleteAttachments(Connection connection, object transaction)
        {
        }
    }
}
