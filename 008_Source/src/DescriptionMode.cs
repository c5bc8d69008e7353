namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How an entry's description is kept: plain text, RTF or a link.
    /// </summary>
    public enum DescriptionMode
    {
        Text,
        Rtf,
        Url
    }
}
