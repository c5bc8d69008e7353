namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Which application runs: the remote-desktop manager or the password vault.
    /// </summary>
    public interface IApplicationService : IService
    {
        bool IsRemoteDesktopManager { get; }

        bool IsVault { get; }

        string ApplicationName { get; }

        bool IsInternetConnected { get; }

        string Version { get; }

        ApplicationSource ClientApplication { get; }

        ApplicationPlatform ClientPlatform { get; }

        Core.Graphics.IImage ApplicationLarge { get; }

        string RunningSinceText { get; }
    }
}
