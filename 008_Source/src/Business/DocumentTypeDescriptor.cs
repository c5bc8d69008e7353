using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A document entry type: its document type, the file extensions it opens and how it is shown.
    /// </summary>
    public class DocumentTypeDescriptor : BaseConnectionTypeDescriptor
    {
        public DocumentTypeDescriptor(DocumentConnectionType connectionType, string name, bool supportEmbedded, params string[] extensions)
        {
            ConnectionType = connectionType;
            Name = name;
            SupportEmbedded = supportEmbedded;
            Extensions = extensions;
        }

        public DocumentConnectionType ConnectionType { get; }

        public override string Name { get; }

        public string[] Extensions { get; }

        public string[] Filter
        {
            get { return Extensions.Select(e => "*" + e).ToArray(); }
        }

        public bool SupportEmbedded { get; }

        public bool SupportExternal
        {
            get { return true; }
        }

        public override object TypeValue => ConnectionType;

        public bool IsOfExtension(string fileName)
        {
            string extension = System.IO.Path.GetExtension(fileName ?? string.Empty);
            return Extensions.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
        }

        public bool IsDocumentFile(string fileName)
        {
            return IsOfExtension(fileName);
        }
    }
}
