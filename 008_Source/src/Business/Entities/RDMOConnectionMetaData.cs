namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>What the team server tells of an entry without its data (intelligent caching).</summary>
    public class RDMOConnectionMetaData
    {
        public ConnectionType ConnectionType { get; set; }

        public string Group { get; set; }

        public string Name { get; set; }
    }
}
