/*
 * Exposes document-type operations as a service object by forwarding each call to the static
 * DocumentTypeManager. The class holds no state of its own, so every instance gives the same
 * answers. ServiceName is the only member that does not forward: it returns a fixed literal.
 * Descriptors is published twice, once as DocumentTypeDescriptor[] and once through the
 * IBaseConnectionTypeService interface, and both return the same array from the manager. Lookups
 * are offered in two forms: from a Connection, or from a DocumentConnectionType paired with a
 * sub-type string.
 */
using Daldevel.RemoteDesktopManager.Business;

using Daldevel.RemoteDesktopManager.Managers;








namespace Daldevel.RemoteDesktopManager.Services.ServiceStack
{
    public class DocumentTypeService : IDocumentTypeService
    {
        #region Constructors

        public DocumentTypeService()
        {
        }

        #endregion

        #region Properties

        public DocumentTypeDescriptor[] Descriptors
        {
            get
            {
                return DocumentTypeManager.Descriptors;
            }
        }

        public string ServiceName
        {
            // A hard-coded literal rather than a name taken from the type, so renaming the class
            // leaves this value unchanged.
            get { return "DocumentTypeService"; }
        }

        /// <summary>
        /// The explicit interface member returns the same DocumentTypeDescriptor array through
        /// array covariance. If a caller stores an element that is not a DocumentTypeDescriptor
        /// through this view, the runtime throws ArrayTypeMismatchException.
        /// </summary>
        IConnectionTypeDescriptor[] IBaseConnectionTypeService.Descriptors
        {
            get
            {
                return Descriptors;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Prepares the document.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public string PrepareDocument(Business.Connection connection)
        {
            // Always passes true as the manager's second argument, so callers of this service
            // cannot pick the other value.
            return DocumentTypeManager.PrepareDocument(connection, true);
        }

        /// <summary>
        /// Returns true is encrypted data is in attachment
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is embedded data in attachment] [the specified connection]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsEmbeddedDataInAttachment(Connection connection)
        {
            return DocumentTypeManager.IsEmbeddedDataInAttachment(connection);
        }


        public DocumentTypeDescriptor Find(Connection connection)
        {
            return DocumentTypeManager.Find(connection);
        }

        /// <summary>
        /// Resolves a descriptor from the type and sub-type pair directly, for callers that have no
        /// Connection to pass.
        /// </summary>
        public DocumentTypeDescriptor Find(DocumentConnectionType connectionType, string connectionSubType)
        {
            return DocumentTypeManager.Find(connectionType, connectionSubType);
        }

        public string ExportDocumentToString(Connection connection)
        {
            return DocumentTypeManager.ExportDocumentToString(connection);
        }

        public byte[] ExportDocumentToBytes(Connection connection)
        {
            return DocumentTypeManager.ExportDocumentToBytes(connection);
        }

        public string[] GetFilter(Connection connection)
        {
            return DocumentTypeManager.GetFilter(connection);
        }

        /// <summary>
        /// Same filter lookup as the Connection overload, keyed by type and sub-type instead.
        /// </summary>
        public string[] GetFilter(DocumentConnectionType documentConnectionType, string connectionSubType)
        {
            return DocumentTypeManager.GetFilter(documentConnectionType, connectionSubType);
        }

        /// <summary>
        /// Returns the manager's type identifier for the given type and sub-type pair.
        /// </summary>
        public string GetTypeID(DocumentConnectionType connectionType, string connectionSubType)
        {
            return DocumentTypeManager.GetTypeID(connectionType, connectionSubType);
        }
        #endregion
    }
}
