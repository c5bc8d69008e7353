namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Where a document entry keeps its document.
    /// </summary>
    public enum DocumentDataMode
    {
        Embedded,
        UseLocalFile,
        ConnectionDocumentIsLocalFile,
        EmbeddedInAttachment
    }
}
