/*
 * Answers whether a connection supports remote commands by asking RemoteCommandManager whether a
 * command would be executed remotely for it, passing null as the second argument.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public class RemoteCommandService : IRemoteCommandService
    {
        public string ServiceName
        {
            get
            {
                return "RemoteCommandService";
            }
        }

        public bool SupportsRemoteCommands(Business.Connection connection)
        {
            return RemoteDesktopManager.Managers.RemoteCommandManager.CommandWillBeExecutedRemotely(connection, null);
        }
    }
}
