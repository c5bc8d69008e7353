using System.Collections.Generic;
using Daldevel.PasswordBoxManagement;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPasswordBoxService : IService
    {
        bool IsInitialized { get; }

        IEnumerable<Account> AccountList();

        void Init(CredentialsConnection credentialsConnection);

        Account SelectPasswordBoxEntry(CredentialsConnection credentialConnection);

        bool TryGetItem(string accountId, out Account account);
    }
}
