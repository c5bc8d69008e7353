/*
 * Keeps one opened vault in static state shared by all callers. InitializeVault opens it and sets
 * the initialized flag, and the account lookups return nothing until both the flag and the vault
 * are set.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.ZohoVaultManagement;
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ZohoVaultManager
    {
        private static Vault _vault;
        private static bool _isInitialized;

        #region Properties

        public static bool IsInitialized
        {
            get => _isInitialized;
            set => _isInitialized = value;
        }

        #endregion

        #region Method

        /// <summary>
        /// Both ids are lowercased with invariant culture before comparing, so "AbC" matches "abc";
        /// null when nothing matches.
        /// </summary>
        public static Account GetAccount(string id)
        {
            if (!IsInitialized || _vault == null)
                return null;

            foreach (var account in _vault.Accounts)
            {
                if (account.Id.ToLowerInvariant() == id.ToLowerInvariant())
                    return account;
            }

            return null;
        }

        public static Account[] GetAccounts()
        {
            if (!IsInitialized || _vault == null)
                return new Account[0];

            return _vault.Accounts;
        }

        /// <summary>
        /// On failure the error is logged and shown, and false is returned. Any vault opened
        /// earlier and the flag stay as they were.
        /// </summary>
        public static bool InitializeVault(string username, string password, string passphrase)
        {
            try
            {
                _vault = Vault.Open(username, password, passphrase);
                IsInitialized = true;

                return true;
            }
            catch (Exception ex)
            {
                Kernel.LogService.LogDebug(ex);

                UIService.ShowErrorMessage(ex.Message, false);
            }

            return false;
        }
        #endregion
    }
}
