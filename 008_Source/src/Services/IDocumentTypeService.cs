using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The document entry-type catalogue, and the document an entry embeds or points to.
    /// </summary>
    public interface IDocumentTypeService : IBaseConnectionTypeService<DocumentConnectionType, DocumentTypeDescriptor>
    {
        string PrepareDocument(Connection connection);

        bool IsEmbeddedDataInAttachment(Connection connection);

        DocumentTypeDescriptor Find(Connection connection);

        string ExportDocumentToString(Connection connection);

        byte[] ExportDocumentToBytes(Connection connection);

        string[] GetFilter(Connection connection);

        string[] GetFilter(DocumentConnectionType documentConnectionType, string connectionSubType);

        string GetTypeID(DocumentConnectionType connectionType, string connectionSubType);
    }
}
