/*
 * Forwards quick-connect requests to QuickConnectManager, reached through a Managers name resolved
 * from the enclosing Services namespace, and returns its bool outcome.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public class QuickConnectService : IQuickConnectService
    {
        public string ServiceName
        {
            get
            {
                return "QuickConnectService";
            }
        }

        public bool QuickConnect(Services.Managers.QuickConnectParameter parameter)
        {
            return Managers.QuickConnectManager.QuickConnect(parameter);
        }
    }
}
