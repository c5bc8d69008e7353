namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IProfileService : IService
    {
        bool IsEnabled { get; }
        bool IsRemoteEnabled { get; }
        Core.IProfilingViewer Viewer { get; }
        bool IsProfilerLevel(ProfilerLevel level);
        void LogDebug(string text, ProfilerLevel level = ProfilerLevel.Low);
        void ShowProfileTime(string name);
        void ShowProfiles();
        void ShowViewer();
        void StartProfile(string name);
        void StartProfileLine(string name);
        void StopProfile(string name, bool debugOnly);
        void StopProfileLine(string name);
    }
}
