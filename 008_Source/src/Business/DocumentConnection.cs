namespace Daldevel.RemoteDesktopManager.Business
{
    public class DocumentConnection
    {
        public byte[] Data { get; set; }

        public DocumentDataMode DocumentDataMode { get; set; }

        public DocumentConnectionType DocumentType { get; set; }

        public string Filename { get; set; }
    }
}
