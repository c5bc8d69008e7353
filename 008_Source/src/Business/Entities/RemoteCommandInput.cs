namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class RemoteCommandInput
    {
        public string Name { get; set; }
        public string Argument { get; set; }
    }
}
