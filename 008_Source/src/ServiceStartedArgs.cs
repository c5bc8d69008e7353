/*
 * Callback signature for notifying that a service has started, receiving its start arguments.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public delegate void ServiceStartedHandler(ServiceStartedArgs args);
}
