namespace Daldevel.RemoteDesktopManager.Services
{
    public class DropBoxService : IDropBoxService
    {
        public DropBoxService()
        {
        }

        public string ApiKey { get { return Managers.DropBoxManager.ApiKey; } }

        public string AppSecret { get { return Managers.DropBoxManager.AppSecret; } }

        public string ServiceName { get { return "DropBoxService"; } }

        public string FixupPath(string path)
        {
            return Managers.DropBoxManager.FixupPath(path);
        }
    }
}
