using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Business.Connections;
using System.Collections.Generic;
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.IO;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class AttachmentSubDataSource : SubDataSource
    {
        public AttachmentSubDataSource()
        {
        }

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

        public virtual void UpdateAttachment(AttachmentItem attachmentItem, string attachmentPath)
        {
        }

        public virtual bool IsPrivateAttachmentSupported => false;

        public virtual void DeleteAttachments(Connection connection, object transaction)
        {
        }

        public virtual SortableBindingList<AttachmentItem> GetPrivateAttachments(Connection connection, PrivateAttachmentType privateSubType)
        {
            return default(SortableBindingList<AttachmentItem>);
        }

        public virtual SortableBindingList<AttachmentItem> GetAttachments(Connection connection)
        {
            return default(SortableBindingList<AttachmentItem>);
        }

        public virtual byte[] GetDocument(AttachmentItem attachmentItem)
        {
            return default(byte[]);
        }

        public virtual AttachmentItem GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType)
        {
            return default(AttachmentItem);
        }

        public virtual void SaveAttachment(AttachmentItem attachmentItem)
        {
        }

        public virtual AttachmentItem GetLastPrivateAttachment(Connection connection, string privateSubType)
        {
            return null;
        }

        /// <summary>
        /// An attachment's bytes as stored: encrypted with the attachment's id.
        /// </summary>
        public byte[] EncryptAttachment(AttachmentItem attachmentItem, byte[] data)
        {
            return Daldevel.Utils.EncryptionUtils.EncryptInternal(data, attachmentItem.ID.ToString());
        }

        public byte[] DecryptAttachment(AttachmentItem attachmentItem, byte[] data)
        {
            return Daldevel.Utils.EncryptionUtils.Decrypt(data, attachmentItem.ID.ToString());
        }
    }
}
