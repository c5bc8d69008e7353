namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The document part of a document entry.
    /// </summary>
    public class DocumentConnection
    {
        public DocumentConnectionType DocumentType { get; set; }

        public string ConnectionSubType { get; set; }

        public DocumentDataMode DocumentDataMode { get; set; }

        public string Filename { get; set; }

        public byte[] Data { get; set; }

        public DocumentConnection Clone()
        {
            return (DocumentConnection)MemberwiseClone();
        }
    }
}
