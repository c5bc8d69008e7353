namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The format an entry was exported in, as the log records it.
    /// </summary>
    public enum LogConnectionExportedFormat
    {
        RDM,
        HTML,
        CSV,
        XML
    }
}
