/*
 * Stores and reads connection attachments through stored procedures run on the parent database
 * data source, which supplies parameter creation, GUID conversion and query execution. Documents
 * are encrypted with EncryptAttachment before an insert or a document update, and decrypted with
 * DecryptAttachment when read back. Item metadata travels as a serialized settings string. Queries
 * that return several attachments go through the private GetAttachments helper, which rebuilds
 * each row as an AttachmentItem. SaveAttachment with data inserts only when AttachmentExists finds
 * no row for the ID; otherwise it falls back to the metadata-only overload.
 */
using System;
using System.Data;
using System.IO;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public class DatabaseAttachmentSubDataSource : AttachmentSubDataSource
	{
		#region Constructors

		public DatabaseAttachmentSubDataSource()
		{

		}

		#endregion

		#region Properties
		
		/// <summary>
		/// Every method goes through this property. When Parent is not a
		/// DatabaseConnectionDataSource, the as-cast yields null and the first call on it throws
		/// NullReferenceException.
		/// </summary>
		protected DatabaseConnectionDataSource Database => this.Parent as DatabaseConnectionDataSource;

		#endregion

		#region Methods

		public override void DeleteAttachment(AttachmentItem attachmentItem)
		{
			if (attachmentItem == null)
				return;

			IDbDataParameter[] parameters = new IDbDataParameter[1];
			parameters[0] = this.Database.CreateParameter("@ID", this.Database.GetGuidValue(attachmentItem.ID));
			this.Database.ExecuteNonQuery("SP_AttachmentDelete", parameters);
		}

		/// <summary>
		/// Unlike the other methods, this one does not check connection for null. Any transaction
		/// object that is not an IDbTransaction becomes null through the as-cast before it reaches
		/// ExecuteNonQuery.
		/// </summary>
		public override void DeleteAttachments(Connection connection, object transaction)
		{
			IDbDataParameter[] parameters = new IDbDataParameter[1];
			parameters[0] = this.Database.CreateParameter("@connectionID", this.Database.GetGuidValue(connection.ID));
			this.Database.ExecuteNonQuery("SP_AttachmentDeleteAll", transaction as IDbTransaction, parameters, -1);
		}

		public override SortableBindingList<AttachmentItem> GetAttachments(Connection connection)
		{
			// A null connection gives null, while a connection with no attachments gives an empty
			// list from the helper.
			if (connection == null)
				return null;

			IDbDataParameter[] parameters = new IDbDataParameter[1];
			parameters[0] = this.Database.CreateParameter("@connectionID", this.Database.GetGuidValue(connection.ID));
			return this.GetAttachments("SP_AttachmentGetAll", parameters);
		}

		public override byte[] GetDocument(AttachmentItem attachmentItem)
		{
			if (attachmentItem == null)
				return null;

			IDbDataParameter[] parameters = new IDbDataParameter[1];
			parameters[0] = this.Database.CreateParameter("@ID", this.Database.GetGuidValue(attachmentItem.ID));
			// The stored bytes are the encrypted form. A missing document returns null before
			// decryption is tried, and the item goes to DecryptAttachment together with the data.
			var data = this.Database.ExecuteScalar<byte[]>("SP_AttachmentGetDocument", parameters);
			if (data == null)
				return null;

			return this.DecryptAttachment(attachmentItem, data);
		}

		public override AttachmentItem GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType)
		{
			IDbDataParameter[] parameters = new IDbDataParameter[2];
			parameters[0] = this.Database.CreateParameter("@connectionID", this.Database.GetGuidValue(connectionID));
			parameters[1] = this.Database.CreateParameter("@privateType", AttachmentManager.ToPrivateAttachmentTypeString(privateSubType));

			// Only the serialized settings string is read here, so the item is rebuilt without the
			// SecurityGroup column override that DataRowToAttachmentItem applies. A null or empty
			// result means there is no embedded attachment.
			var data = this.Database.ExecuteScalar<string>("SP_AttachmentGetEmbedded", parameters);
			if (string.IsNullOrEmpty(data))
				return null;

			return SerializationManager.LoadObjectFromString<AttachmentItem>(data, false);
		}

		public override SortableBindingList<AttachmentItem> GetPrivateAttachments(Connection connection, PrivateAttachmentType privateSubType)
		{
			if (connection == null)
				return null;

			IDbDataParameter[] parameters = new IDbDataParameter[2];
			parameters[0] = this.Database.CreateParameter("@connectionID", this.Database.GetGuidValue(connection.ID));
			parameters[1] = this.Database.CreateParameter("@privateType", AttachmentManager.ToPrivateAttachmentTypeString(privateSubType));

			return this.GetAttachments("SP_AttachmentGetAllPrivate", parameters);
		}

		public override AttachmentItem GetLastPrivateAttachment(Connection connection, string privateSubType)
		{
			if (connection == null)
				return null;

			IDbDataParameter[] parameters = new IDbDataParameter[2];
			parameters[0] = this.Database.CreateParameter("@connectionID", this.Database.GetGuidValue(connection.ID));
			// The sub-type arrives as a string and goes straight into @privateType, whereas
			// GetPrivateAttachments first converts the enum through AttachmentManager.
			parameters[1] = this.Database.CreateParameter("@privateType", privateSubType);

			// Only the first row the procedure returns is kept, and an empty result gives null.
			var collection = this.GetAttachments("SP_AttachmentGetLastPrivate", parameters);
			if (collection.Count == 0)
				return null;

			return collection[0];
		}

		public override void SaveAttachment(AttachmentItem attachmentItem, string fileName, byte[] data)
		{
			if (attachmentItem == null)
				return;

			// For an existing ID the data and fileName arguments are not used; only the metadata
			// is updated through the other overload.
			if (this.AttachmentExists(attachmentItem.ID))
			{
				this.SaveAttachment(attachmentItem);
				return;
			}
			
			attachmentItem.CreatedBy = SecurityManager.CurrentWindowsUserName;
			attachmentItem.CreationDateTime = DateTime.Now;
			// Size records the length of the unencrypted data. data must not be null here, because
			// Length is read without a check.
			attachmentItem.Size = data.Length;
			
			// Without a file name the item keeps its current Filename. With one, only the last
			// path part is kept, so /sdcard/docs/a.pdf becomes a.pdf.
			if (!string.IsNullOrEmpty(fileName))
				attachmentItem.Filename = Path.GetFileName(fileName);

			// The field updates above and the encryption must come before the parameters are
			// built, because @settings serializes the item as it stands at that point and @size
			// takes the encrypted length.
			byte[] encrypt = this.EncryptAttachment(attachmentItem, data);
			IDbDataParameter[] parameters = new IDbDataParameter[13];
			parameters[0] = this.Database.CreateParameter("@ID", attachmentItem.ID);
			parameters[1] = this.Database.CreateParameter("@connectionID", attachmentItem.ConnectionID);
			parameters[2] = this.Database.CreateParameter("@settings", SerializationManager.SaveObjectToString(attachmentItem));
			parameters[3] = this.Database.CreateParameter("@lastModificationDateTime", DateTime.Now);
			parameters[4] = this.Database.CreateParameter("@lastModifiedBy", SecurityManager.CurrentWindowsUserName);
			parameters[5] = this.Database.CreateParameter("@document", encrypt);
			parameters[6] = this.Database.CreateParameter("@size", encrypt.Length);
			// On insert, the flags are always set to EncryptionMask, which matches the encrypted
			// bytes sent in @document.
			parameters[7] = this.Database.CreateParameter("@flags", AttachmentFlags.EncryptionMask);
			parameters[8] = this.Database.CreateParameter("@groupName", attachmentItem.GroupName);
			parameters[9] = this.Database.CreateParameter("@securityGroup", attachmentItem.SecurityGroup);
			parameters[10] = this.Database.CreateParameter("@isPrivate", attachmentItem.IsPrivate);
			parameters[11] = this.Database.CreateParameter("@historyID", DatabaseConnectionDataSource.ToDBGuid(attachmentItem.HistoryID));
			parameters[12] = this.Database.CreateParameter("@privateType", attachmentItem.PrivateSubType);
			this.Database.ExecuteNonQuery("SP_AttachmentInsert", parameters);
		}

		public override void SaveAttachment(AttachmentItem attachmentItem)
		{
			if (attachmentItem == null)
				return;

			// This overload sends metadata only, with no @document, @size or @flags parameter.
			IDbDataParameter[] parameters = new IDbDataParameter[10];
			parameters[0] = this.Database.CreateParameter("@connectionID", this.Database.GetGuidValue(attachmentItem.ConnectionID));
			parameters[1] = this.Database.CreateParameter("@settings", SerializationManager.SaveObjectToString(attachmentItem));
			parameters[2] = this.Database.CreateParameter("@lastModificationDateTime", DateTime.Now);
			parameters[3] = this.Database.CreateParameter("@lastModifiedBy", SecurityManager.CurrentWindowsUserName);
			parameters[4] = this.Database.CreateParameter("@groupName", attachmentItem.GroupName);
			parameters[5] = this.Database.CreateParameter("@securityGroup", this.Database.GetGuidValue(attachmentItem.SecurityGroup));
			parameters[6] = this.Database.CreateParameter("@isPrivate", attachmentItem.IsPrivate);
			parameters[7] = this.Database.CreateParameter("@historyID", this.Database.GetGuidValue(attachmentItem.HistoryID));
			parameters[8] = this.Database.CreateParameter("@privateType", attachmentItem.PrivateSubType);
			parameters[9] = this.Database.CreateParameter("@ID", this.Database.GetGuidValue(attachmentItem.ID));
			this.Database.ExecuteNonQuery("SP_AttachmentModify", parameters);
		}

		public override void UpdateAttachment(AttachmentItem attachmentItem, string attachmentPath)
		{
			// The whole file is read and encrypted first, so Size holds the encrypted length and
			// Filename the file's name before @settings serializes the item. attachmentItem is not
			// checked for null.
			byte[] encrypt = this.EncryptAttachment(attachmentItem, FileUtils.ReadAllBytes(attachmentPath));
			attachmentItem.Size = encrypt.Length;
			attachmentItem.Filename = Path.GetFileName(attachmentPath);

			IDbDataParameter[] parameters = new IDbDataParameter[13];
			parameters[0] = this.Database.CreateParameter("@connectionID", this.Database.GetGuidValue(attachmentItem.ConnectionID));
			parameters[1] = this.Database.CreateParameter("@settings", SerializationManager.SaveObjectToString(attachmentItem));
			parameters[2] = this.Database.CreateParameter("@lastModificationDateTime", DateTime.Now);
			parameters[3] = this.Database.CreateParameter("@size", encrypt.Length);
			parameters[4] = this.Database.CreateParameter("@flags", AttachmentFlags.EncryptionMask);
			parameters[5] = this.Database.CreateParameter("@lastModifiedBy", SecurityManager.CurrentWindowsUserName);
			parameters[6] = this.Database.CreateParameter("@document", encrypt);
			parameters[7] = this.Database.CreateParameter("@groupName", attachmentItem.GroupName);
			parameters[8] = this.Database.CreateParameter("@securityGroup", attachmentItem.SecurityGroup);
			parameters[9] = this.Database.CreateParameter("@isPrivate", attachmentItem.IsPrivate);
			parameters[10] = this.Database.CreateParameter("@historyID", this.Database.GetGuidValue(attachmentItem.HistoryID));
			parameters[11] = this.Database.CreateParameter("@privateType", attachmentItem.PrivateSubType);
			parameters[12] = this.Database.CreateParameter("@ID", this.Database.GetGuidValue(attachmentItem.ID));
			this.Database.ExecuteNonQuery("SP_AttachmentUpdateDocument", parameters);
		}

		protected virtual bool AttachmentExists(Guid attachmentID)
		{
			IDbDataParameter[] parameters = new IDbDataParameter[1];
			parameters[0] = this.Database.CreateParameter("@ID", this.Database.GetGuidValue(attachmentID));
			// Any positive scalar from the procedure counts as the attachment existing. The method
			// is virtual, so a derived data source can replace the check.
			return this.Database.ExecuteScalar("SP_AttachmentExists", parameters) > 0;
		}

		#endregion

        #region Private methods
        /// <summary>
        /// Builds one AttachmentItem per returned row, in row order; an empty table gives an empty
        /// list, not null.
        /// </summary>
        private SortableBindingList<AttachmentItem> GetAttachments(string sp, IDbDataParameter[] parameters)
        {
            DataTable dt = this.Database.GetData(sp, parameters);
            SortableBindingList<AttachmentItem> attachments = new SortableBindingList<AttachmentItem>();
            foreach (DataRow row in dt.Rows)
            {
	            attachments.Add(DataRowToAttachmentItem(row));
            }
            return attachments;
        }

		private static AttachmentItem DataRowToAttachmentItem(DataRow row)
		{
			// Most fields come from the serialized Settings column, and SecurityGroup is then
			// replaced by the value in its own column.
			var attachmentItem = SerializationManager.LoadObjectFromString<AttachmentItem>(row["Settings"].ToString(), false);
			Guid securityGroup = Guid.Empty;

			// A null, DBNull or empty SecurityGroup column becomes Guid.Empty as text, so the item
			// never keeps the SecurityGroup from its settings.
			if (!DataSetUtils.IsNullOrDBNullOrEmpty(row["SecurityGroup"]))
				securityGroup = row["SecurityGroup"].ToString().ToGuid();

			attachmentItem.SecurityGroup = securityGroup.ToString();

			return attachmentItem;
		}
		#endregion
	}
}
