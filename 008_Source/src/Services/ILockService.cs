namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ILockService : IService
    {
        string GoogleAuthenticatorKey { get; set; }

        bool CanLockApplication { get; }

        bool IsLocked { get; }

        string Yubikey { get; set; }

        bool EnsureApplicationUnlocked(string password);

        void Lock(bool minimize);

        void SaveApplicationLogon(string password);

        void ClearApplicationLogon();
    }
}
