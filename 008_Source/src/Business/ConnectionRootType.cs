namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The root under which an entry is shown.
    /// </summary>
    public enum ConnectionRootType
    {
        None,
        Credentials,
        Tools
    }
}
