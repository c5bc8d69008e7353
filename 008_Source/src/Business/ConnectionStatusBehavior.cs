namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a status does to an entry.
    /// </summary>
    public enum ConnectionStatusBehavior
    {
        Default,
        Lock
    }
}
