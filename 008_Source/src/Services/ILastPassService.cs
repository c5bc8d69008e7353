using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using LastPassManagement;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ILastPassService : IService
    {
        bool IsInitialized { get; }

        IEnumerable<Account> AccountList();

        void Init(CredentialsConnection credentialsConnection);

        Account SelectLastPassEntry(CredentialsConnection credentialConnection);

        bool TryGetItem(string accountId, out Account account);
    }
}
