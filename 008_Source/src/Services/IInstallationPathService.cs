namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Where the outside applications are installed.
    /// </summary>
    public interface IInstallationPathService : IService
    {
        string GetFullPathForApplication(string name);
    }
}
