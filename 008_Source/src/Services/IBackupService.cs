namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The backup feature: whether it is supported and whether its subscription has expired.
    /// </summary>
    public interface IBackupService : IService
    {
        bool IsExpired { get; }

        bool IsSupported { get; }
    }
}
