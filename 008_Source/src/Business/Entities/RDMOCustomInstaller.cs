namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A custom installer kept by the online account.
    /// </summary>
    public class RDMOCustomInstaller
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
