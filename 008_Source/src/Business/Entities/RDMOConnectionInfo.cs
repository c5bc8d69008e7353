namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>An entry as the team server's data calls carry it (the connection record with its serialized data).</summary>
    public class RDMOConnectionInfo : ConnectionInfoEntity
    {
    }
}
