namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>A user's overrides of entries, as the team server keeps them.</summary>
    public class RDMOConnectionOverrideInfo : ConnectionOverrideInfoEntity
    {
    }
}
