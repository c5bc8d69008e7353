/*
 * Contract for service clients: exposes an application descriptor and a client identifier, and
 * offers a shutdown call.
 */
using Daldevel.RemoteDesktopManager;


namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IBaseClient
    {
        ApplicationDescriptor ApplicationDescriptor
        {
            get;            
        }

        string ClientID
        {
            get;
        }

        void Shutdown();
    }
}
