namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How an RDP entry holds its settings (its sub-mode): configured in the entry, a link to an .rdp file, or an embedded .rdp file.
    /// </summary>
    public enum Modes
    {
        Configured,
        FileLink,
        EmbeddedFile
    }
}
