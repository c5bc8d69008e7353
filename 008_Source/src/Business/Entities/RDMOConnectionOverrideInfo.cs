namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>A user's overrides of entries, as the team server keeps them.</summary>
    public class RDMOConnectionOverrideInfo : ConnectionOverrideInfoEntity
    {

        public System.Guid ID { get; set; }

        public string Data { get; set; }
    }
}
