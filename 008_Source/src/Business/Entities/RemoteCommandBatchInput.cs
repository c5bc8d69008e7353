namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class RemoteCommandBatchInput
    {
        public RemoteCommandInput[] Commands { get; set; }
    }
}
