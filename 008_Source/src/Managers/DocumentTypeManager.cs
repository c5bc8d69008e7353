using System.Collections.Generic;
using System.IO;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The document entry-type catalogue, and the document an entry embeds or points to.
    /// </summary>
    public static class DocumentTypeManager
    {
        private static readonly List<DocumentTypeDescriptor> _descriptors = new List<DocumentTypeDescriptor>
        {
            new DocumentTypeDescriptor(DocumentConnectionType.PDF, "PDF", true, ".pdf"),
            new DocumentTypeDescriptor(DocumentConnectionType.WordDocument, "Word", false, ".doc", ".docx"),
            new DocumentTypeDescriptor(DocumentConnectionType.ExcelDocument, "Excel", false, ".xls", ".xlsx"),
            new DocumentTypeDescriptor(DocumentConnectionType.PowerPointDocument, "PowerPoint", false, ".ppt", ".pptx"),
            new DocumentTypeDescriptor(DocumentConnectionType.OneNote, "OneNote", false, ".one"),
            new DocumentTypeDescriptor(DocumentConnectionType.HtmlDocument, "HTML", true, ".html", ".htm"),
            new DocumentTypeDescriptor(DocumentConnectionType.Plaintext, "Text", true, ".txt", ".log"),
            new DocumentTypeDescriptor(DocumentConnectionType.Rtf, "Rich Text", true, ".rtf"),
            new DocumentTypeDescriptor(DocumentConnectionType.XmlDocument, "XML", true, ".xml"),
            new DocumentTypeDescriptor(DocumentConnectionType.MarkdownDocument, "Markdown", true, ".md"),
            new DocumentTypeDescriptor(DocumentConnectionType.ImageDocument, "Image", true, ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff"),
            new DocumentTypeDescriptor(DocumentConnectionType.AudioDocument, "Audio", false, ".mp3", ".wav", ".ogg"),
            new DocumentTypeDescriptor(DocumentConnectionType.VideoDocument, "Video", false, ".mp4", ".avi", ".mkv"),
        };

        public static DocumentTypeDescriptor[] Descriptors
        {
            get { return _descriptors.ToArray(); }
        }

        public static DocumentTypeDescriptor Find(Connection connection)
        {
            if (connection == null)
                return null;

            return Find(connection.Document.DocumentType, connection.Document.ConnectionSubType);
        }

        public static DocumentTypeDescriptor Find(DocumentConnectionType connectionType, string connectionSubType)
        {
            foreach (DocumentTypeDescriptor desc in _descriptors)
            {
                if (desc.IsOfType(connectionType, connectionSubType))
                    return desc;
            }

            return null;
        }

        public static bool IsSupported(DocumentConnection document)
        {
            return document != null && Find(document.DocumentType, document.ConnectionSubType) != null;
        }

        public static string GetTypeID(DocumentConnectionType connectionType, string connectionSubType)
        {
            if (string.IsNullOrEmpty(connectionSubType))
                return connectionType.ToString();

            return connectionType + connectionSubType;
        }

        public static string[] GetFilter(Connection connection)
        {
            DocumentTypeDescriptor desc = Find(connection);
            return desc != null ? desc.Filter : new string[0];
        }

        public static string[] GetFilter(DocumentConnectionType documentConnectionType, string connectionSubType)
        {
            DocumentTypeDescriptor desc = Find(documentConnectionType, connectionSubType);
            return desc != null ? desc.Filter : new string[0];
        }

        public static bool SupportEmbedded(Connection connection)
        {
            DocumentTypeDescriptor desc = Find(connection);
            return desc != null && desc.SupportEmbedded;
        }

        public static bool SupportExternal(Connection connection)
        {
            DocumentTypeDescriptor desc = Find(connection);
            return desc != null && desc.SupportExternal;
        }

        public static bool IsEmbeddedDataInAttachment(Connection connection)
        {
            return connection != null && connection.Document.DocumentDataMode == DocumentDataMode.EmbeddedInAttachment;
        }

        public static byte[] ExportDocumentToBytes(Connection connection)
        {
            if (connection == null)
                return null;

            if (IsLocalFile(connection.Document))
                return File.Exists(connection.Document.Filename) ? File.ReadAllBytes(connection.Document.Filename) : null;

            return connection.Document.Data;
        }

        public static string ExportDocumentToString(Connection connection)
        {
            byte[] data = ExportDocumentToBytes(connection);
            return data == null ? null : Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// The file to open for a document entry: its own file, or the embedded document written to a temporary
        /// file named like the document (written only when <paramref name="writeEmbeddedData"/> is set).
        /// </summary>
        public static string PrepareDocument(Connection connection, bool writeEmbeddedData)
        {
            if (connection == null)
                return null;

            if (IsLocalFile(connection.Document))
                return connection.Document.Filename;

            string fileName = Path.GetFileName(connection.Document.Filename);
            if (string.IsNullOrEmpty(fileName))
                fileName = connection.ID + ".bin";

            string folder = Path.Combine(Path.GetTempPath(), "RemoteDesktopManager", connection.ID.ToString());
            string path = Path.Combine(folder, fileName);
            if (writeEmbeddedData && connection.Document.Data != null)
            {
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(path, connection.Document.Data);
            }

            return path;
        }

        private static bool IsLocalFile(DocumentConnection document)
        {
            return document.DocumentDataMode == DocumentDataMode.UseLocalFile || document.DocumentDataMode == DocumentDataMode.ConnectionDocumentIsLocalFile;
        }

        /// <summary>
        /// The document type of a file, by its extension (Undefined when no type has it).
        /// </summary>
        public static DocumentTypeDescriptor GetDocumentType(string fileName)
        {
            return _descriptors.Find(d => d.IsOfExtension(fileName)) ?? new DocumentTypeDescriptor(DocumentConnectionType.Undefined, "Undefined", false);
        }
    }
}
