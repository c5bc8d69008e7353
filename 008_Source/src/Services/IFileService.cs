namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The application's folders and files (FileManager), as a service.
    /// </summary>
    public interface IFileService : IService
    {
    }
}
