namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The application's Dropbox keys and paths (DropBoxManager), as a service.
    /// </summary>
    public interface IDropBoxService : IService
    {
    }
}
