namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class RemoteCommandDefinition
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
