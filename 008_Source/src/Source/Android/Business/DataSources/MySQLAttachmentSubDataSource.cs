/*
 * Reads attachments for a MySQL-backed parent through its parameter and scalar-query helpers.
 * GetDocument loads an attachment's binary content by its ID and decrypts it.
 * GetEmbeddedAttachment loads a private attachment, stored as a serialized string keyed by
 * connection ID and private type, and rebuilds the AttachmentItem from it.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using System;
using System.Data;
using Daldevel.RemoteDesktopManager.Managers;
using System.Data.Common;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class MySQLAttachmentSubDataSource : DatabaseAttachmentSubDataSource
    {
        public override bool IsPrivateAttachmentSupported { get { return true; } }
        public override bool IsSupported {get { return true; } }

        /// <summary>
        /// The cast yields null when Parent is not a MySQLConnectionDataSource, so both query
        /// methods need that parent type.
        /// </summary>
        protected MySQLConnectionDataSource DataSource { get { return Parent as MySQLConnectionDataSource; } }

        public MySQLAttachmentSubDataSource()
        {
        }

        public override byte[] GetDocument(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
			{
				return null;
			}

			var parameters = new IDbDataParameter[]
			{
				DataSource.CreateParameter(DataTableConstant.ID, attachmentItem.ID)
			};

			var document = DataSource.ExecuteScalar<byte[]>(Queries.GetAttachmentBinary, parameters);

			// A null result skips decryption and returns null, as a null item does.
			if (document == null)
			{
				return null;
			}

			return DecryptAttachment(attachmentItem, document);
        }

        public override AttachmentItem GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType)
		{
			var parameters = new IDbDataParameter[]
			{
				DataSource.CreateParameter(DataTableConstant.ID, connectionID),
				DataSource.CreateParameter(DataTableConstant.Attachment.Type, AttachmentManager.ToPrivateAttachmentTypeString(privateSubType))
            };

			var attachment = DataSource.ExecuteScalar<string>(Queries.GetEmbeddedAttachment, parameters);

			// Both null and empty query results mean no embedded attachment, so null is returned.
			if (string.IsNullOrEmpty(attachment))
			{
				return null;
			}

			return SerializationManager.LoadObjectFromString<AttachmentItem>(attachment, false);
		}
    }
}
