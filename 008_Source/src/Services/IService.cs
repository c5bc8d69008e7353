namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IService
    {
        string ServiceName { get; }
    }
}
