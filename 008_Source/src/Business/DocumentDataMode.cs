namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DocumentDataMode
    {
        UseLocalFile,
        ConnectionDocumentIsLocalFile
    }
}
