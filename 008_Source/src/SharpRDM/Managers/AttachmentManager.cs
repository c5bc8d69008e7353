/*
 * Handles attachments stored for connections in the current data source: creating them, listing
 * them, checking permissions, exporting them to disk or memory, and opening them for viewing.
 * Every read or write goes through ConnectionManager.DataSource.Attachment. Permission checks
 * build on each other: CanView gates CanAddEditDelete, which feeds CanAddEditDeleteAttachment.
 * When security roles are unsupported, CanView and CanAddEditDelete both return true. Exports to
 * disk pick a free or deletable file name before writing. View reuses SaveToFile and then opens
 * the saved copy as a temporary document connection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.IO;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class AttachmentManager
    {
        /// <summary>
        /// Returns null, without saving, for a null connection, an expired data source (after
        /// showing the expiry message) or an empty file name. Any exception is logged silently and
        /// also gives null, so callers cannot tell these cases apart.
        /// </summary>
        public static AttachmentItem AddAttachment(Connection currentConnection, string attachmentFileName = null)
        {
            try
            {
                if (currentConnection == null)
                {
                    return null;
                }

                if (ConnectionManager.DataSource.IsExpired)
                {
                    UIService.ShowExpiredSubscriptionMessage();
                    return null;
                }

                if (string.IsNullOrEmpty(attachmentFileName))
                {
                    return null;
                }

                var attachmentItem = new AttachmentItem();
                attachmentItem.ConnectionID = currentConnection.ID;
                attachmentItem.Title = Daldevel.Utils.FileUtils.GetFileName(attachmentFileName);

                // The document type is taken from the file name alone, and new attachments are
                // always set to embedded display.
                var documentType = (DocumentTypeManager.GetDocumentType(attachmentFileName));
                attachmentItem.Document.DocumentType = documentType.ConnectionType;
                attachmentItem.DisplayMode = ConnectionDisplayMode.Embedded;

                // The connection's group is made non-virtual before the attachment is saved
                // against its ID.
                GroupConnectionTypeManager.EnsureNonVirtualGroup(currentConnection);
                ConnectionManager.DataSource.Attachment.SaveAttachment(attachmentItem, attachmentFileName);

                return attachmentItem;
            }
            catch (Exception ex)
            {
                LogService.LogSilentError(ex);
            }
            return null;
        }

        /// <summary>
        /// Adds one extra condition to the overload below: the screen must be in edit mode.
        /// </summary>
        public static bool CanAddEditDeleteAttachment(Connection connection, DisplayMode displayMode)
        {            
            return CanAddEditDeleteAttachment(connection) && displayMode == DisplayMode.Edit;
        }

        /// <summary>
        /// A null connection leaves canEdit false, so the result is false whatever the data source
        /// state. Otherwise the result needs the connection's edit right, the attachment role
        /// right, a ready data source that supports attachments, and online mode.
        /// </summary>
        public static bool CanAddEditDeleteAttachment(Connection connection)
        {
            var canEdit = false;
            if (connection != null)
            {
                canEdit = SecurityManager.CanEdit(connection).Result && CanAddEditDelete(connection);
            }

            return ConnectionService.IsReady && ConnectionService.DataSource != null && ConnectionService.DataSource.Attachment.IsSupported && !OfflineService.IsOffline && canEdit;
        }

        /// <summary>
        /// The stored bytes are decoded as UTF-8 text. Null means no matching embedded attachment.
        /// </summary>
        public static string ExportToTextEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType)
        {
            var attachmentItem = GetEmbeddedAttachment(connectionID, privateSubType);
            if (attachmentItem == null)
            {
                return null; // no attachment found
            }

            return Encoding.UTF8.GetString((ConnectionManager.DataSource.Attachment.GetDocument(attachmentItem)));
        }

        /// <summary>
        /// Connection file types are checked first with a case-insensitive suffix match on the full
        /// name. All other files fall through to the extension switch, and unknown or missing names
        /// give Undefined.
        /// </summary>
        public static DocumentConnectionType GetDocumentConnectionType(AttachmentItem item)
        {
            if (item == null || string.IsNullOrEmpty(item.Filename))
            {
                return DocumentConnectionType.Undefined;
            } 
            else if (item.Filename.EndsWith(Constants.rdpFileExtension, StringComparison.OrdinalIgnoreCase))
            {
                return DocumentConnectionType.MsRdp;
            }
            else if (item.Filename.EndsWith(Constants.rdmFileExtension, StringComparison.OrdinalIgnoreCase))
            {
                return DocumentConnectionType.Connection;
            }
            else if (item.Filename.EndsWith(Constants.rdgFileExtension, StringComparison.OrdinalIgnoreCase))
            {
                return DocumentConnectionType.ConnectionGroup;
            } 
            else
            {
                // Path.GetExtension keeps the dot and the value is lowercased, so "Report.DOCX"
                // reaches the switch as ".docx".
                string extension = Path.GetExtension(item.Filename).ToLowerInvariant();

                switch (extension)
                {
                    case Constants.xpsExtension:
                    case Constants.xpsAlternateExtension:
                        return DocumentConnectionType.Xps;

                    case Constants.docExtension:
                    case Constants.docxExtension:
                    case Constants.dotxExtension:
                    case Constants.dotExtension:
                        return DocumentConnectionType.Word;

                    case Constants.xlsExtension:
                    case Constants.xlsxExtension:
                        return DocumentConnectionType.Excel;

                    case Constants.pptExtension:
                    case Constants.pptxExtension:
                    case Constants.potxExtension:
                        return DocumentConnectionType.PowerPoint;

                    case Constants.htm:
                    case Constants.html:
                        return DocumentConnectionType.Html;

                    case Constants.jpeg:
                    case Constants.jpg:
                    case Constants.ico:
                    case Constants.tiff:
                    case Constants.png:
                    case Constants.bmp:
                        return DocumentConnectionType.Picture;                        

                    case Constants.txt:
                        return DocumentConnectionType.Text;

                    case Constants.pdf:
                        return DocumentConnectionType.Pdf;

                    default:
                        return DocumentConnectionType.Undefined;
                }

            }            
        }

        /// <summary>
        /// Reads DataSourceManager.DataSource, while most other members here go through
        /// ConnectionManager or ConnectionService.
        /// </summary>
        public static bool IsSupported
        {
            get { return DataSourceManager.DataSource != null && DataSourceManager.DataSource.Attachment.IsSupported; }
        }


        /// <summary>
        /// Adding, editing or deleting needs the view right as well. A user with the
        /// add/edit/delete right but no view right gets false.
        /// </summary>
        public static bool CanAddEditDelete(Connection connection)
        {
            if (!SecurityRoleManager.IsSupported)
            {
                return true;
            }

            if (!CanView(connection))
            {
                return false;
            }

            return SecurityRoleManager.HasAccess(connection, SecurityRoleRight.AttachmentAddEditDelete, true);
        }

        public static bool CanView(Connection connection)
        {
            if (!SecurityRoleManager.IsSupported)
            {
                return true;
            }
            return SecurityRoleManager.HasAccess(connection, SecurityRoleRight.AttachmentView, true);
        }       

        /// <summary>
        /// Returns false for a null item or a missing base folder, or if the target folder can't be
        /// created. Otherwise it returns true after attempting the save, even if SaveToFile logged
        /// an error or wrote nothing.
        /// </summary>
        public static bool ExportFileToDestination(AttachmentItem item, string basePath, string attachmentPath)
        {
            if (item == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(basePath) || !Directory.Exists(basePath))
            {
                return false;
            }

            // The trailing backslash makes the combined path name a folder.
            // FileInfo(fullPath).Directory then resolves to that folder itself instead of its
            // parent. Example: base "C:\Export" and "Docs" give "C:\Export\Docs\", whose Directory
            // is "C:\Export\Docs", and that is the folder created.
            if (!string.IsNullOrEmpty(attachmentPath))
            {
                if (!attachmentPath.EndsWith(@"\"))
                {
                    attachmentPath += @"\";
                }
            }

            // With a null or empty attachmentPath this is just basePath, which was already checked
            // to exist.
            var fullPath = Path.Combine(basePath, attachmentPath ?? string.Empty);

            if (!Directory.Exists(fullPath))
            {
                var parentDir = new FileInfo(fullPath).Directory;

                if (parentDir != null)
                {
                    parentDir.Create();
                }

                // Checked again so a failed or ineffective create is reported as false.
                if (!Directory.Exists(fullPath))
                {
                    return false;
                }
            }

            var destinationFilename = Daldevel.Utils.FileUtils.Combine(fullPath, Path.GetFileName(item.Filename));

            //try to guess a filename
            var fileWithoutExtension = Daldevel.Utils.FileUtils.GetFileNameWithoutExtension(destinationFilename);
            var extension = Daldevel.Utils.FileUtils.GetExtension(destinationFilename);

            // Numbered names are always built from the original stem. If "a.txt" exists the next
            // tries are "a1.txt" and "a2.txt", not "a12.txt". At most 99 numbered names are tried.
            int i = 0;
            while (File.Exists(destinationFilename)) //Try to save without writing on an existing file.
            {
                i++;
                if (i > 99)
                {
                    break;
                }
                else
                {
                    destinationFilename = Daldevel.Utils.FileUtils.Combine(fullPath, $"{fileWithoutExtension}{i}{extension}");
                }
            }


            SaveToFile(item, destinationFilename, false);
            return true;
        }

        public static byte[] ExportToBytesEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType)
        {
            var attachmentItem = GetEmbeddedAttachment(connectionID, privateSubType);
            if (attachmentItem == null)
            {
                return null; // no attachment found
            }
            return ConnectionManager.DataSource.Attachment.GetDocument(attachmentItem);
        }

        /// <summary>
        /// Returns null when offline or when no attachment matches, and an empty string when the
        /// stored document is null. Otherwise it returns the full path of the written file.
        /// </summary>
        public static string ExportToFileEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType, bool readOnly, string fileName)
        {
            if (OfflineManager.IsOffline)
            {
                return null;
            }
            
            // Only the file name part of the caller's path is kept. The folder always comes from
            // the options or the temp directory.
            var strippedFileName = Path.GetFileName(fileName);

            var tempDir = OptionManager.Options.DefaultSaveAsDocumentPath;

            if (string.IsNullOrEmpty(tempDir) || !Directory.Exists(tempDir))
            {
                tempDir = FileManager.TempDirectory;
            }

            strippedFileName = Daldevel.Utils.FileUtils.Combine(tempDir, strippedFileName);

            // The attachment is looked up only after the target path is known.
            var attachmentItem = GetEmbeddedAttachment(connectionID, privateSubType);
            if (attachmentItem == null)
            {
                return null; // no attachment found
            }

            var mem = ConnectionManager.DataSource.Attachment.GetDocument(attachmentItem);

            if (mem == null)
            {
                return string.Empty;
            }

            var tempDirectory = Daldevel.Utils.FileUtils.GetDirectoryName(strippedFileName);
            var fileWithoutExtension = Daldevel.Utils.FileUtils.GetFileNameWithoutExtension(strippedFileName);
            var extension = Daldevel.Utils.FileUtils.GetExtension(strippedFileName);

            // Change the filename to not overwrite an existing file
            int i = 0;
            // An existing file is deleted first so the usual name can be reused. Only when
            // deletion throws IOException (for example, the file is open) does the loop move to a
            // numbered name.
            while (File.Exists(strippedFileName))
            {
                try
                {
                    // The read-only flag is cleared first, because this method can mark its own
                    // output read-only and a later export to the same name must remove it.
                    Daldevel.Utils.FileUtils.SetFileReadOnly(strippedFileName, false);
                    File.Delete(strippedFileName);
                }
                catch (IOException)
                {
                    // Each failure advances the counter: "doc.pdf" becomes "doc1.pdf", then
                    // "doc2.pdf". After 99 failures a new GUID name is used each time, which
                    // should not already exist.
                    ++i;
                    if (i > 99) //we have a problem...
                    {
                        strippedFileName = Daldevel.Utils.FileUtils.Combine(tempDirectory, $"{Guid.NewGuid().ToString()}{extension}");
                    }
                    else
                    {
                        strippedFileName = Daldevel.Utils.FileUtils.Combine(tempDirectory, $"{fileWithoutExtension}{i}{extension}");
                    }
                    continue;
                }

                // Reached once the delete succeeds, when the file is gone and the current name is
                // free.
                break;
            }

            File.WriteAllBytes(strippedFileName, mem);

            if (readOnly)
            {
                // Read-only is set after writing, since setting it earlier would block
                // WriteAllBytes.
                Daldevel.Utils.FileUtils.SetFileReadOnly(strippedFileName, true);
            }

            return strippedFileName;
        }

        /// <summary>
        /// Returns an empty list when offline, when attachments are unsupported or when the user
        /// may not view the connection. Administrators, and data sources with no secure connection
        /// groups, get the unfiltered list.
        /// </summary>
        public static SortableBindingList<AttachmentItem> GetAttachments(Connection connection)
        {
            if (OfflineManager.IsOffline || !ConnectionManager.DataSource.Attachment.IsSupported || !CanView(connection))
            {
                return new SortableBindingList<AttachmentItem>();
            }

            var _list = ConnectionManager.DataSource.Attachment.GetAttachments(connection);

            if (SecurityManager.IsAdministrator)
            {
                return _list;
            }

            if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(ConnectionManager.DataSource.GetSecureConnectionGroups()))
            {
                return _list;
            }

            // With no current user ID, the access check runs against an empty set of groups.
            var accessibles = new Guid[] { };

            if (SecurityManager.UserInfoID.HasValue)
            {
                accessibles = SecurityManager.GetUserGroupInfos(SecurityManager.UserInfoID.Value, true);
            }

            // The list is walked from the end so Remove doesn't shift items that haven't been
            // visited yet.
            for (var i = _list.Count - 1; i > -1; i--)
            {
                var l = _list[i];
                if (!SecurityManager.HasAccess(l.SecurityGroup, accessibles))
                {
                    _list.Remove(l);
                }
            }

            return _list;
        }

        public static AttachmentItem GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType)
        {
            return ConnectionManager.DataSource.Attachment.GetEmbeddedAttachment(connectionID, privateSubType);
        }

        /// <summary>
        /// The string is parsed with ToPrivateAttachmentTypeEnum, so null or empty means None.
        /// </summary>
        public static AttachmentItem GetEmbeddedAttachment(string connectionID, string privateSubType)
        {
            return ConnectionManager.DataSource.Attachment.GetEmbeddedAttachment(connectionID, ToPrivateAttachmentTypeEnum(privateSubType));
        }

        /// <summary>
        /// True when at least one registered document type descriptor recognises the file.
        /// </summary>
        public static bool IsAttachmentFile(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                return false;
            }

            foreach (var descriptor in DocumentTypeManager.Descriptors)
            {
                if (descriptor.IsDocumentFile(file))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Null or empty arrays give false. Otherwise every file must be recognised, and the first
        /// unrecognised one ends the check.
        /// </summary>
        public static bool IsAttachmentFiles(string[] files)
        {
            if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(files))
            {
                return false;
            }

            foreach (string file in files)
            {
                if (!IsAttachmentFile(file))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A null item, an empty file name or an empty document writes nothing. Errors from reading
        /// or writing are logged silently and not rethrown, so callers only learn of failure from
        /// the file's absence.
        /// </summary>
        public static void SaveToFile(AttachmentItem item, string fileName, bool open)
        {
            if (item == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            try
            {
                var bytes = ConnectionManager.DataSource.Attachment.GetDocument(item);

                if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(bytes))
                {
                    return;
                }

                File.WriteAllBytes(fileName, bytes);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        public static PrivateAttachmentType ToPrivateAttachmentTypeEnum(string privateAttachmentType)
        {
            if (string.IsNullOrEmpty(privateAttachmentType))
            {
                return PrivateAttachmentType.None;
            }

            // Enum.Parse here is case-sensitive and throws ArgumentException for names that aren't
            // enum members.
            return (PrivateAttachmentType)Enum.Parse(typeof(PrivateAttachmentType), privateAttachmentType);
        }

        /// <summary>
        /// The inverse of ToPrivateAttachmentTypeEnum: None maps to an empty string, so the two
        /// round-trip.
        /// </summary>
        public static string ToPrivateAttachmentTypeString(PrivateAttachmentType privateAttachmentType)
        {
            if (privateAttachmentType == PrivateAttachmentType.None)
            {
                return string.Empty;
            }

            return privateAttachmentType.ToString();
        }

        /// <summary>
        /// Writes the attachment to the default save folder, or the temp directory if that is unset
        /// or missing. It then opens that copy as a throwaway document connection that is never
        /// saved.
        /// </summary>
        public static void View(AttachmentItem item)
        {

            if (item == null)
            {
                return;
            }


            var tempDir = OptionManager.Options.DefaultSaveAsDocumentPath;

            if (string.IsNullOrEmpty(tempDir) || !Directory.Exists(tempDir))
            {
                tempDir = FileManager.TempDirectory;
            }

            // Only the bare file name is kept, and an existing file of the same name is
            // overwritten.
            string fileName = Path.Combine(tempDir, Path.GetFileName(item.Filename));

            SaveToFile(item, fileName, false);

            var connection = new Connection
            {
                Name = item.Title,
                ConnectionType = ConnectionType.Document,
            };

            // The document settings are cloned so that changing the filename and data mode doesn't
            // alter the attachment item.
            connection.Document = item.Document.Clone();
            connection.Document.Filename = fileName;
            connection.Document.DocumentDataMode = DocumentDataMode.ConnectionDocumentIsLocalFile;
            // Undocked attachments open embedded and also undocked, while embedded ones open
            // embedded only.
            connection.OpenEmbedded = item.DisplayMode == ConnectionDisplayMode.Embedded || item.DisplayMode == ConnectionDisplayMode.Undocked;
            connection.Undocked = item.DisplayMode == ConnectionDisplayMode.Undocked;

            ConnectionResult result = ConnectionManager.OpenConnection(connection, OpenConnectionMode.Normal);
        }        
    }
}
