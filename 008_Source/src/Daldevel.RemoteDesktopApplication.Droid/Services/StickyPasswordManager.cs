/*
 * Holds one process-wide Vault, opened from a username and password, and answers account lookups
 * from it. Initialize opens and stores the vault; on failure it logs the exception, shows its
 * message and returns false. GetAccount and GetAccounts return null until a vault has been stored,
 * which is exactly what IsInitialized tests.
 */
using Daldevel.StickyPasswordManagement;
using static Daldevel.RemoteDesktopManager.Kernel;
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class StickyPasswordManager
    {
        public static bool IsInitialized
        {
            get
            {
                return Vault != null;
            }
        }
        private static Vault _vault = null;
        public static Vault Vault
        {
            get
            {
                return _vault;
            }
            set
            {
                _vault = value;
            }
        }

        /// <summary>
        /// Scans Vault.Accounts in order and returns the first account whose Id matches. It returns
        /// null both when no vault is stored and when no account has that id.
        /// </summary>
        public static Account GetAccount(long id)
        {
            if (!(IsInitialized))
            {
                return null;
            }

            foreach (Account account in Vault.Accounts)
            {
                if (account.Id == id)
                {
                    return account;
                }
            }

            return null;
        }

        public static Account[] GetAccounts()
        {
            if (!(IsInitialized))
            {
                return null;
            }

            return Vault.Accounts;
        }

        public static bool Initialize(string username, string password)
        {
            try
            {
                // The assignment runs only if Open returns without throwing, so a failed attempt
                // leaves any previously stored vault in place.
                Vault = Vault.Open(username, password, "StickyPasswordService", "StickyPasswordWebsite");

                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                UIService.ShowErrorMessage(ex.Message, false);
            }

            return false;
        }
    }
}
