namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The entries of an online data source with the cache version they stand at.
    /// </summary>
    public class RDMOConnectionsUpdateInfo
    {
        public ConnectionInfoEntity[] Connections { get; set; }

        public byte[] Version { get; set; }
    }
}
