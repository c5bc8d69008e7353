namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class RemoteCommandResult
    {
        public bool Success { get; set; }
        public string Output { get; set; }
    }
}
