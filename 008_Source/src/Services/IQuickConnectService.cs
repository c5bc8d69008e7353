namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Opens an entry made from a host and a type.
    /// </summary>
    public interface IQuickConnectService : IService
    {
        bool QuickConnect(Managers.QuickConnectParameter parameter);
    }
}
