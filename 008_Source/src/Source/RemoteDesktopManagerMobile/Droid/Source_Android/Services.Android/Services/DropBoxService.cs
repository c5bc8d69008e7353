/*
 * Wraps the static DropBoxManager behind IDropBoxService and holds no state, so any instance
 * behaves the same.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public class DropBoxService : IDropBoxService
    {
        public DropBoxService()
        {
        }

        /// <summary>
        /// ApiKey and AppSecret are read from DropBoxManager on every access rather than cached, so
        /// a change made there shows up here without recreating the service.
        /// </summary>
        public string ApiKey { get { return RemoteDesktopManager.Managers.DropBoxManager.ApiKey; } }

        public string AppSecret { get { return RemoteDesktopManager.Managers.DropBoxManager.AppSecret; } }

        public string ServiceName { get { return "DropBoxService"; } }

        public string FixupPath(string path)
        {
            return RemoteDesktopManager.Managers.DropBoxManager.FixupPath(path);
        }
    }
}
