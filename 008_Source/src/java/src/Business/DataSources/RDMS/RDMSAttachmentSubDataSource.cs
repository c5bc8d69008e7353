/*
 * Adapts attachment operations to a remote client reached through the parent
 * RDMSConnectionDataSource. Outgoing items are copied field by field into RDMOAttachmentItem
 * contracts by CvtToMsgContract, and returned contracts become AttachmentItem objects through
 * ToAttachmentItem in CvtToClientObject. GetDocument, GetEmbeddedAttachment and the
 * single-argument SaveAttachment run their client call inside UIService.ShowWaitProgress and
 * capture results from the lambda into locals. Saving a document with content takes two calls,
 * metadata first and bytes second, and the metadata is deleted again if the byte upload does not
 * succeed.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSAttachmentSubDataSource : AttachmentSubDataSource
    {
        public RDMSAttachmentSubDataSource()
        {
        }

        public override bool IsPrivateAttachmentSupported => true;
        public override bool IsSupported => true;

        /// <summary>
        /// The cast yields null when the parent is any other data source type, and every client
        /// call below goes through this property, so they all need an RDMSConnectionDataSource
        /// parent.
        /// </summary>
        protected RDMSConnectionDataSource DataSource => Parent as RDMSConnectionDataSource;

        public override void DeleteAttachment(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
                return;

            DataSource.Client.DeleteAttachment(CvtToMsgContract(attachmentItem));
        }

        public override void DeleteAttachments(Connection connection, object transaction)
        {
        }

        /// <summary>
        /// Returns null, not an empty list, when no connection is given; otherwise each contract
        /// returned for the connection ID as a string and the sub type is converted and added in
        /// the order received.
        /// </summary>
        public override SortableBindingList<AttachmentItem> GetPrivateAttachments(Connection connection, PrivateAttachmentType privateSubType)
        {
            if (connection == null)
                return null;

            IRDMSClient client = DataSource.Client;
            var list = new SortableBindingList<AttachmentItem>();
            foreach (RDMOAttachmentItem item in client.GetPrivateAttachments(connection.ID.ToString(), privateSubType))
            {
                AttachmentItem properItem = CvtToClientObject(item);
                list.Add(properItem);
            }

            return list;
        }

        /// <summary>
        /// Same conversion as GetPrivateAttachments, without a private sub type filter; a null
        /// connection again gives null.
        /// </summary>
        public override SortableBindingList<AttachmentItem> GetAttachments(Connection connection)
        {
            if (connection == null)
                return null;
            IRDMSClient client = DataSource.Client;
            var list = new SortableBindingList<AttachmentItem>();
            foreach (RDMOAttachmentItem item in client.GetAttachments(connection.ID.ToString()))
            {
                AttachmentItem properItem = CvtToClientObject(item);
                list.Add(properItem);
            }

            return list;
        }

        public override byte[] GetDocument(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
                return null;

            // The array is assigned inside the lambda, so the value returned is whatever the
            // download has set by the time ShowWaitProgress returns; the empty array stands
            // otherwise.
            var byteArray = new byte[0];
            UIService.ShowWaitProgress(MsgResources.DownloadingDocument, () => { byteArray = DataSource.Client.DownloadAttachmentDocument(attachmentItem.ID); });
            return byteArray;
        }

        public override AttachmentItem GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType)
        {
            if (string.IsNullOrEmpty(connectionID))
                return null;

            AttachmentItem attachmentItem = null;
            UIService.ShowWaitProgress(MsgResources.DownloadingDocument, () =>
            {
                // The embedded attachment arrives as a serialized string and is rebuilt into an
                // AttachmentItem by SerializationManager.
                string embeddedAttachment = DataSource.Client.GetEmbeddedAttachment(connectionID, privateSubType);
                attachmentItem = SerializationManager.LoadObjectFromString<AttachmentItem>(embeddedAttachment);
            });
            return attachmentItem;
        }

        public override void SaveAttachment(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
                return;

            UIService.ShowWaitProgress(MsgResources.UploadingDocument, () => { DataSource.Client.SaveAttachment(CvtToMsgContract(attachmentItem)); });
        }

        public override void SaveAttachment(AttachmentItem attachmentItem, string attachmentPath, byte[] data)
        {
            if (attachmentItem == null)
                return;

            // Stamps the item with the Windows user, local time, file name and byte count so the
            // saved metadata describes the content; for example path "/docs/a.pdf" with 2048 bytes
            // gives Filename "a.pdf" and Size 2048.
            attachmentItem.CreatedBy = SecurityManager.CurrentWindowsUserName;
            attachmentItem.CreationDateTime = DateTime.Now;
            attachmentItem.Filename = System.IO.Path.GetFileName(attachmentPath);
            attachmentItem.Size = data.Length;

            // The metadata is saved first because the content upload that follows is addressed by
            // attachmentItem.ID.
            BaseResultEntity result = DataSource.Client.SaveAttachment(CvtToMsgContract(attachmentItem));

            if (result.Result == SaveResult.Success)
            {
                BaseResultEntity resultUpload = DataSource.Client.UploadAttachmentDocument(attachmentItem.ID, data);
                // A missing or failed upload result removes the metadata record just saved, so no
                // attachment entry is left without content, and then the error is shown.
                if (resultUpload == null || resultUpload.Result != SaveResult.Success)
                {
                    DeleteAttachment(attachmentItem);
                    UIService.ShowErrorMessage(MsgResources.UnableToSaveTheDocumentErrorCode + (string)resultUpload);
                }
            }
            else
            {
                // A size-limit result gets a warning; any other failure is shown as an error with
                // the result converted to string.
                if (result.Result == SaveResult.MaxAttachmentSizeReached)
                    UIService.ShowWarningMessage(MsgResources.UnableToSaveTheDocumentMaximumAttachmentSizeReached);
                else
                    UIService.ShowErrorMessage(MsgResources.UnableToSaveTheDocumentErrorCode + (string)result);
            }
        }

        public override void UpdateAttachment(AttachmentItem attachmentItem, string attachmentPath)
        {
            // Calls the base class's two-argument SaveAttachment, not one of this class's
            // overrides.
            base.SaveAttachment(attachmentItem, attachmentPath);
        }

        private static AttachmentItem CvtToClientObject(RDMOAttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
                return null;

            AttachmentItem item = attachmentItem.ToAttachmentItem();
            return item;
        }

        private static RDMOAttachmentItem CvtToMsgContract(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
                return null;

            var rdmAttachment = new RDMOAttachmentItem
            {
                ConnectionID = attachmentItem.ConnectionID,
                CreatedBy = attachmentItem.CreatedBy,
                CreationDateTime = attachmentItem.CreationDateTime,
                GroupName = attachmentItem.GroupName,
                Description = attachmentItem.Description,
                FileName = attachmentItem.Filename,
                HistoryID = attachmentItem.HistoryID,
                PrivateSubType = attachmentItem.PrivateSubType,
                ID = attachmentItem.ID,
                IsPrivate = attachmentItem.IsPrivate,
                FileSize = attachmentItem.Size,
                Title = attachmentItem.Title,
                SafePassword = attachmentItem.SafePassword
            };

            // No security group (Guid.Empty) is sent as an empty string; any other group is sent
            // in its string form.
            if (attachmentItem.SecurityGroup.ToGuid() == Guid.Empty)
                rdmAttachment.SecurityGroup = string.Empty;
            else
                rdmAttachment.SecurityGroup = attachmentItem.SecurityGroup.ToString();

            return rdmAttachment;
        }
    }
}
