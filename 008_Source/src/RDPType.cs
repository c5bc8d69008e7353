namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The kind of remote desktop host an RDP entry connects to.
    /// </summary>
    public enum RDPType
    {
        Normal,
        Azure
    }
}
