using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ILocalLogService : IService
    {
        void InsertLog(LocalLogType logType, string logMessage);
    }
}
