/*
 * Resolves configured application installation paths through the static InstallationPathManager
 * and keeps no state of its own. GetFullPathForApplication is a fixed-argument shortcut over
 * GetPath.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class InstallationPathService : IInstallationPathService
    {
        public InstallationPathService()
        {
        }

        public string ServiceName { get { return TR.InstallationPathService; } }

        public string SkypeApplicationName { get { return string.Empty; } }

        public bool EnsureConfigured(string name, bool prompt)
        {
            return InstallationPathManager.EnsureConfigured(name, prompt);
        }

        public string[] GetPaths(InstallationPathInfo installationPathInfo, bool fullPath, bool withDefault)
        {
            return InstallationPathManager.GetPaths(installationPathInfo, fullPath, withDefault);
        }

        public string GetPath(string name, bool fullPath, bool withDefault, bool select)
        {
            return InstallationPathManager.GetPath(name, fullPath, withDefault, select);
        }

        /// <summary>
        /// Same as GetPath(name, true, true, false): full path, withDefault on and select off.
        /// Callers who need the select behaviour must call GetPath directly.
        /// </summary>
        public string GetFullPathForApplication(string name)
        {
            return InstallationPathManager.GetPath(name, true, true, false);
        }
    }
}
