namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The format a secure note is kept in.
    /// </summary>
    public enum SecureNoteType
    {
        Text,
        RTF,
        Html
    }
}
