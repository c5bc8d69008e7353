namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A custom installer template.
    /// </summary>
    public class RDMOCustomInstallerTemplate
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }
}
