namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>A security group as the team server's data calls carry it.</summary>
    public class RDMOGroupInfo : GroupInfoEntity
    {
    }
}
