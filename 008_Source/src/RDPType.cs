namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The kind of host of a remote desktop entry.
    /// </summary>
    public enum RDPType
    {
        Normal,
        Azure
    }
}
