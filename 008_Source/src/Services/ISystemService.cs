namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISystemService : IService
    {
        bool IsThreeFingerTouchSupported { get; }

        string AssemblyVersion { get; }
    }
}
