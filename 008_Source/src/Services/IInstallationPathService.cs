using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IInstallationPathService : IService
    {
        string SkypeApplicationName { get; }

        bool EnsureConfigured(string name, bool prompt);

        string[] GetPaths(InstallationPathInfo installationPathInfo, bool fullPath, bool withDefault);

        string GetPath(string name, bool fullPath, bool withDefault, bool select);

        string GetFullPathForApplication(string name);
    }
}
