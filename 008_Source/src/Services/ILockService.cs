namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ILockService : IService
    {
        string GoogleAuthenticatorKey { get; set; }
    }
}
