/*
 * Serves a connection's attachments through the client of the parent RDMO data source, translating
 * between the application's AttachmentItem and the service's RDMOAttachmentItem. Reads fetch
 * lists, one embedded item or a document's bytes by connection and attachment ID, and map each
 * returned entity back. Writes map the item to the service entity before sending it. Saving a new
 * file takes two calls: the metadata first, then the bytes only when that save reports success.
 * Support for attachments, private ones included, follows the DataSourceAllowAttachments flag,
 * which starts false.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.RDMOProxy;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMOAttachmentSubDataSource : AttachmentSubDataSource
    {
        /// <summary>
        /// Copies each field one to one, so a null entity gives a null item. Names differ on two
        /// fields: FileName becomes Filename and FileSize becomes Size.
        /// </summary>
        private static AttachmentItem ConvertEntityToAttachmentItem(RDMOAttachmentItem item)
        {
            if (item == null)
            {
                return null;
            }

            return new AttachmentItem()
            {
                ConnectionID = item.ConnectionID,
                CreatedBy = item.CreatedBy,
                CreationDateTime = item.CreationDateTime,
                Description = item.Description,
                Filename = item.FileName,
                ID = item.ID,
                IsPrivate = item.IsPrivate,
                Size = item.FileSize,
                Title = item.Title,
                SafePassword = item.SafePassword,
                PrivateSubType = item.PrivateSubType
            };
        }

        /// <summary>
        /// Mirror of the conversion above, mapping Filename to FileName and Size to FileSize; a
        /// null item gives a null entity.
        /// </summary>
        private static RDMOAttachmentItem ConvertAttachmentItemToEntity(AttachmentItem item)
        {
            if (item == null)
            {
                return null;
            }

            return new RDMOAttachmentItem
            {
                ConnectionID = item.ConnectionID,
                CreatedBy = item.CreatedBy,
                CreationDateTime = item.CreationDateTime,
                Description = item.Description,
                FileName = item.Filename,
                ID = item.ID,
                IsPrivate = item.IsPrivate,
                FileSize = item.Size,
                Title = item.Title,
                SafePassword = item.SafePassword,
                PrivateSubType = item.PrivateSubType
            };
        }

        public RDMOAttachmentSubDataSource()
        {

        }

        /// <summary>
        /// Kept out of XML serialization, so it is false after loading until code sets it; both
        /// support properties below return this value.
        /// </summary>
        [XmlIgnore]
        public bool DataSourceAllowAttachments { get; set; } = false;
        public override bool IsPrivateAttachmentSupported => DataSourceAllowAttachments;
        public override bool IsSupported => DataSourceAllowAttachments;

        /// <summary>
        /// The cast yields null when Parent is not an RDMOConnectionDataSource, and every member
        /// that reaches Client then fails, so the parent must be of that type.
        /// </summary>
        protected RDMOConnectionDataSource DataSource => Parent as RDMOConnectionDataSource;

        public override void DeleteAttachment(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
                return;

            var result = DataSource.Client.DeleteAttachment(ConvertAttachmentItemToEntity(attachmentItem));
        }

        public override void DeleteAttachments(Connection connection, object transaction)
        {

        }

        public override SortableBindingList<AttachmentItem> GetAttachments(Connection connection)
        {
            if (connection == null)
                return null;

            // The connection ID is sent as its string form; each returned entity becomes one list
            // entry in the order the service gives them.
            var items = this.DataSource.Client.GetAttachments(connection.ID.ToString());

            SortableBindingList<AttachmentItem> list = new SortableBindingList<AttachmentItem>();
            foreach (var item in items)
            {
                AttachmentItem attachmentItem = ConvertEntityToAttachmentItem(item);
                list.Add(attachmentItem);
            }

            return list;
        }

        public override byte[] GetDocument(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
                return null;

            // The document is found by connection ID and attachment ID, so both must be set on the
            // item.
            return this.DataSource.Client.GetAttachmentDocument(attachmentItem.ConnectionID.ToString(), attachmentItem.ID.ToString());
        }

        public override AttachmentItem GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType)
        {
            if (string.IsNullOrEmpty(connectionID))
            return null;

            // The private subtype goes to the service as the string from AttachmentManager, and
            // the reply is XML text or empty.
            var item = this.DataSource.Client.GetEmbeddedAttachment(connectionID, AttachmentManager.ToPrivateAttachmentTypeString(privateSubType));

            if (string.IsNullOrEmpty(item))
                return null;

            // Renames the namespace and array root name in the XML so it deserializes as the local
            // AttachmentItem type instead of the service entity type.
            item = item.Replace("RDMO.Business.Entities", "Business.Entities");
            item = item.Replace("ArrayOfRDMOAttachmentItem", "ArrayOfAttachmentItem");

            return SerializationManager.LoadObjectFromString<AttachmentItem>(item, false);
        }

        public override SortableBindingList<AttachmentItem> GetPrivateAttachments(Connection connection, PrivateAttachmentType privateSubType)
        {
            if (connection == null)
                return null;

            // Unlike GetEmbeddedAttachment, the subtype enum is passed to the client as it is, not
            // as a string.
            var items = this.DataSource.Client.GetPrivateAttachments(connection.ID.ToString(), privateSubType);

            SortableBindingList<AttachmentItem> list = new SortableBindingList<AttachmentItem>();
            foreach (var item in items)
            {
                AttachmentItem attachmentItem = ConvertEntityToAttachmentItem(item);
                list.Add(attachmentItem);
            }

            return list;
        }

        public override void SaveAttachment(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
                return;

            DataSource.Client.SaveAttachment(ConvertAttachmentItemToEntity(attachmentItem));
        }

        public override void SaveAttachment(AttachmentItem attachmentItem, string attachmentPath, byte[] data)
        {
            if (attachmentItem == null)
                return;

            // Author, time, bare file name and byte count are set on the caller's item before
            // conversion, so the caller sees them after the call. For example, a path ending in
            // report.pdf with 2048 bytes stores Filename report.pdf and Size 2048.
            attachmentItem.CreatedBy = SecurityManager.CurrentWindowsUserName;
            attachmentItem.CreationDateTime = DateTime.Now;
            attachmentItem.Filename = System.IO.Path.GetFileName(attachmentPath);
            attachmentItem.Size = data.Length;

            var result = DataSource.Client.SaveAttachment(ConvertAttachmentItemToEntity(attachmentItem));

            // Bytes are uploaded only after the metadata save succeeds, and the upload uses the
            // item's ConnectionID and ID.
            if (result.Result == SaveResult.Success)
            {
                DataSource.Client.SaveAttachmentDocument(attachmentItem.ConnectionID.ToString(), attachmentItem.ID.ToString(), data);
            }
            else if (result.Result == SaveResult.AttachmentEntityMaximumQuota)
            {
                // The quota result gets its own warning; every other result shows an error message
                // with the result appended.
                UIService.ShowWarningMessage(MsgResources.UnableToSaveTheDocumentMaximumAttachmentSizeReached, false);
            }
            else
            {
                UIService.ShowErrorMessage(MsgResources.UnableToSaveTheDocumentErrorCode + result, false);
            }
        }

        public override void UpdateAttachment(AttachmentItem attachmentItem, string attachmentPath)
        {
            // Calls the base class overload with the path, not this class's overloads.
            base.SaveAttachment(attachmentItem, attachmentPath);
        }
    }
}
