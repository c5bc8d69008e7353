using Daldevel.StickyPasswordManagement;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IStickyPasswordService : IService
    {
        bool IsInitialized { get; }

        Account GetAccount(long id);

        Account[] GetAccounts();

        bool Initialize(string username, string password);
    }
}
