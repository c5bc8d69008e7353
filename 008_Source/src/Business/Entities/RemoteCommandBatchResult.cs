namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class RemoteCommandBatchResult
    {
        public RemoteCommandResult[] Results { get; set; }
    }
}
