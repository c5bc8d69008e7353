namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Which part of an entry the editor edits.
    /// </summary>
    public enum ConnectionEditMode
    {
        Default,
        Credential
    }
}
