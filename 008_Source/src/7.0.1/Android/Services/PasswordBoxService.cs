/*
 * Exposes the PasswordBoxManager through IPasswordBoxService. Each member forwards to
 * RemoteDesktopManager.Managers.PasswordBoxManager and returns its result unchanged. The class
 * keeps no state of its own, so IsInitialized is read from the manager on every access.
 * ServiceName is a fixed identifier string.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class PasswordBoxService : IPasswordBoxService
    {
        public bool IsInitialized
        {
            get
            {
                return RemoteDesktopManager.Managers.PasswordBoxManager.IsInitialized;
            }
        }

        public string ServiceName
        {
            get
            {
                return "PasswordBoxService";
            }
        }

        public IEnumerable<PasswordBoxManagement.Account> AccountList()
        {
            return RemoteDesktopManager.Managers.PasswordBoxManager.AccountList();
        }

        public void Init(Business.CredentialsConnection credentialsConnection)
        {
            RemoteDesktopManager.Managers.PasswordBoxManager.Init(credentialsConnection);
        }

        public PasswordBoxManagement.Account SelectPasswordBoxEntry(Business.CredentialsConnection credentialConnection)
        {
            return RemoteDesktopManager.Managers.PasswordBoxManager.SelectPasswordBoxEntry(credentialConnection);
        }

        /// <summary>
        /// Follows the Try pattern: the manager's bool and its out value pass straight through, so
        /// whatever the manager assigns to account on a miss is what the caller receives.
        /// </summary>
        public bool TryGetItem(string accountId, out PasswordBoxManagement.Account account)
        {
            return RemoteDesktopManager.Managers.PasswordBoxManager.TryGetItem(accountId, out account);
        }
    }
}
