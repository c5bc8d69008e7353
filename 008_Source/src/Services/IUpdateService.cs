namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IUpdateService : IService
    {
        bool NewVersionFound { get; }

        void AfterCheckForUpdate(System.Boolean silent, System.Boolean moreDownload);

        void CheckForUpdate();
    }
}
