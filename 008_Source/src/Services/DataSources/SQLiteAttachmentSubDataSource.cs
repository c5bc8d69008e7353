/*
 * Reads attachments of a SQLite data source through its parent. Each method builds parameters,
 * runs a named query on the parent SQLiteConnectionDataSource, and either deserializes the stored
 * text into AttachmentItem objects or returns a document's bytes after DecryptAttachment. Both
 * support flags report true.
 */
using System.Data;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SQLiteAttachmentSubDataSource : DatabaseAttachmentSubDataSource
    {
        public SQLiteAttachmentSubDataSource()
        {
        }

        public override bool IsPrivateAttachmentSupported
        {
            get { return true; }
        }

        public override bool IsSupported
        {
            get { return true; }
        }

        protected SQLiteConnectionDataSource DataSource
        {
            // Null when the parent is of another type, so the methods below would then fail on
            // their first DataSource call.
            get { return this.Parent as SQLiteConnectionDataSource; }
        }

        public override SortableBindingList<AttachmentItem> GetAttachments(Connection connection)
        {
            // A null connection yields null, not an empty list.
            if (connection == null)
                return null;

            IDbDataParameter[] parameters =
            {
                DataSource.CreateParameter("ConnectionID", DataSource.GetGuidValue(connection.ID))
            };

            DataTable dt = DataSource.GetData("GetAttachmentItems", parameters);

            var attachments = new SortableBindingList<AttachmentItem>();

            // Each row's "Attachment" column holds serialized text. Items keep the row order
            // returned by the query.
            foreach (DataRow row in dt.Rows)
            {
                var attachment = SerializationManager.LoadObjectFromString<AttachmentItem>(row["Attachment"].ToString(), false);
                attachments.Add(attachment);
            }

            return attachments;
        }

        public override byte[] GetDocument(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
                return null;

            IDbDataParameter[] parameters =
            {
                DataSource.CreateParameter("ConnectionID", Database.GetGuidValue(attachmentItem.ID))
            };

            byte[] document = DataSource.ExecuteScalar<byte[]>("GetAttachmentDocument", parameters);

            // With no stored document, null is returned and no decryption is attempted.
            if (document == null)
                return null;

            return DecryptAttachment(attachmentItem, document);
        }

        public override AttachmentItem GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType)
        {
            IDbDataParameter[] parameters = {
                                                DataSource.CreateParameter("ConnectionID", Database.GetGuidValue(connectionID)),
                                                DataSource.CreateParameter("PrivateSubType", AttachmentManager.ToPrivateAttachmentTypeString(privateSubType))
                                            };

            string attachmentString = DataSource.ExecuteScalar<string>("GetAttachementWithPrivateSubType", parameters);

            // A null or empty result means no attachment of that subtype exists for the
            // connection.
            if (string.IsNullOrEmpty(attachmentString))
                return null;

            return SerializationManager.LoadObjectFromString<AttachmentItem>(attachmentString, false);
        }
    }
}
