using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The running application as the managers see it: the session entry types it knows.
    /// </summary>
    public class ApplicationAgent
    {
        public IConnectionTypeDescriptor[] ConnectionTypeDescriptors
        {
            get { return ServiceMediator.ConnectionTypeDescriptors; }
        }
    }
}
