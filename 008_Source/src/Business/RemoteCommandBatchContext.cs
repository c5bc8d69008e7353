using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>Remote commands to run together, and their results.</summary>
    public class RemoteCommandBatchContext
    {
        public RemoteCommandBatchInput Input { get; set; } = new RemoteCommandBatchInput { Commands = new RemoteCommandInput[0] };

        public RemoteCommandBatchResult Result { get; set; }
    }
}
