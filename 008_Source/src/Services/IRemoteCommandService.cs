namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Says whether an entry's commands run on a remote machine.
    /// </summary>
    public interface IRemoteCommandService : IService
    {
        bool SupportsRemoteCommands(Business.Connection connection);
    }
}
