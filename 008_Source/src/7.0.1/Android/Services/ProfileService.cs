/*
 * Exposes profiling and debug logging through IProfileService by forwarding each member to
 * RemoteDesktopManager.Managers.ProfileManager, with nothing stored here. The Start and Stop
 * methods each take a name string and hand it to the manager unchanged. Any matching of a stop to
 * its start happens in the manager; this class checks nothing. ShowProfileTime, ShowProfiles and
 * ShowViewer hand display requests to the same manager.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public class ProfileService : IProfileService
    {
        public bool IsEnabled
        {
            get
            {
                return RemoteDesktopManager.Managers.ProfileManager.IsEnabled;
            }
        }

        public bool IsRemoteEnabled
        {
            get
            {
                return RemoteDesktopManager.Managers.ProfileManager.IsRemoteEnabled;
            }
        }

        public string ServiceName
        {
            get
            {
                return "ProfileService";
            }
        }

        public Core.IProfilingViewer Viewer
        {
            get
            {
                return RemoteDesktopManager.Managers.ProfileManager.Viewer;
            }
        }

        public bool IsProfilerLevel(ProfilerLevel level)
        {
            return RemoteDesktopManager.Managers.ProfileManager.IsProfilerLevel(level);
        }

        /// <summary>
        /// level defaults to ProfilerLevel.Low, so a call that passes only text logs at Low.
        /// </summary>
        public void LogDebug(string text, ProfilerLevel level= ProfilerLevel.Low)
        {
            RemoteDesktopManager.Managers.ProfileManager.LogDebug(text, level);
        }

        public void ShowProfileTime(string name)
        {
            RemoteDesktopManager.Managers.ProfileManager.ShowProfileTime(name);
        }

        public void ShowProfiles()
        {
            RemoteDesktopManager.Managers.ProfileManager.ShowProfiles();
        }

        public void ShowViewer()
        {
            RemoteDesktopManager.Managers.ProfileManager.ShowViewer();
        }

        public void StartProfile(string name)
        {
            RemoteDesktopManager.Managers.ProfileManager.StartProfile(name);
        }

        public void StartProfileLine(string name)
        {
            RemoteDesktopManager.Managers.ProfileManager.StartProfileLine(name);
        }

        /// <summary>
        /// debugOnly has no default here and is passed on unchanged; StopProfileLine takes no such
        /// argument.
        /// </summary>
        public void StopProfile(string name, bool debugOnly)
        {
            RemoteDesktopManager.Managers.ProfileManager.StopProfile(name, debugOnly);
        }

        public void StopProfileLine(string name)
        {
            RemoteDesktopManager.Managers.ProfileManager.StopProfileLine(name);
        }
    }
}
