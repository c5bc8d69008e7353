/*
 * Keeps one process-wide PasswordBox vault plus per-username caches of passwords and sessions, and
 * uses them to pick an account for a connection. Init builds the vault through CreateVault, which
 * logs only credential lengths and then lets SetVaultCredential choose between a cached password,
 * a password typed into a login dialog, or the one stored on the connection. Failures are logged,
 * shown to the user, and leave the vault null. SelectPasswordBoxEntry initializes on demand, shows
 * the picker dialog and resolves the chosen id through TryGetItem; most members depend on the
 * vault being non-null, and ClearAll resets all three pieces of state.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Core;
using Daldevel.PasswordBoxManagement;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// PasswordBox Helper
    /// </summary>
    public static class PasswordBoxManager
    {
        /// <summary>
        /// Debugging helpers
        /// </summary>
        private const string DebugPrefix = "PasswordBoxManager.";

        /// <summary>
        /// Required to access some objects.
        ///
        /// It's NULL when not initialized.
        /// </summary>
        private static Vault _passwordBoxVault;

        /// <summary>
        /// Retain both username and passwords while using the app.
        /// </summary>
        private static readonly Dictionary<string /* username */, System.Security.SecureString> PasswordCollection = new Dictionary<string, System.Security.SecureString>();

        // username | session token
        private static readonly Dictionary<string /* username */, Session> SessionCollection = new Dictionary<string, Session>();

        /// <summary>
        /// The vault reference is the only initialization flag; ClearVault or a failed Init makes
        /// this false, which also hides both caches from HasVaultPassword, HasVaultSession and
        /// GetVaultSession.
        /// </summary>
        public static bool IsInitialized { get { return _passwordBoxVault != null; } }

        public static IEnumerable<Account> AccountList()
        {
            // Returns null instead of throwing when no vault exists; SelectPasswordBoxEntry relies
            // on this to detect that lazy initialization produced no vault.
            if (_passwordBoxVault == null)
            {
                return null;
            }

            return _passwordBoxVault.Accounts;
        }

        /// <summary>
        /// Inserts or overwrites the cached password for a username, but throws
        /// InvalidOperationException if no vault is set, so callers must cache a password only
        /// after the vault field has been assigned.
        /// </summary>
        public static void AddVaultPassword(string username, SecureString password)
        {
            CheckInitialization();

            if (PasswordCollection.ContainsKey(username))
            {
                DebugLog("Cache", "Update password");
                PasswordCollection[username] = password;
            }
            else
            {
                DebugLog("Cache", "New password");
                PasswordCollection.Add(username, password);
            }
        }

        /// <summary>
        /// Overwrites an existing entry even with null, but adds a new entry only for a non-null
        /// session, so a null session never creates a key; unlike the password cache, no vault
        /// check is made here.
        /// </summary>
        public static void AddVaultSession(string username, Session session)
        {
            if (SessionCollection.ContainsKey(username))
            {
                DebugLog("Cache", "Update VaultSession");
                SessionCollection[username] = session;
            }
            else
            {
                if (session != null)
                {
                    DebugLog("Cache", "New VaultSession");
                    SessionCollection.Add(username, session);
                }
            }
        }

        public static void ClearAll()
        {
            // Clears passwords, then sessions, then drops the vault, after which every
            // IsInitialized check fails until Init runs again.
            DebugLog("Cache", "Clean up all");
            ClearPasswordCache();
            ClearVaultSession();
            ClearVault();
        }

        public static void ClearPasswordCache()
        {
            PasswordCollection.Clear();
        }

        public static void ClearVault()
        {
            _passwordBoxVault = null;
        }

        /// <summary>
        /// Throws InvalidOperationException when uninitialized and returns null for an unknown
        /// username; the caller receives the cached SecureString instance itself.
        /// </summary>
        public static System.Security.SecureString GetVaultPassword(string username)
        {
            CheckInitialization();

            if (PasswordCollection.ContainsKey(username))
            {
                DebugLog("Cache", "Found password");
                return PasswordCollection[username];
            }

            return null;
        }

        /// <summary>
        /// Returns null when uninitialized, when the username has no entry, and also when the entry
        /// exists but was overwritten with null.
        /// </summary>
        public static Session GetVaultSession(string username)
        {
            if (!IsInitialized)
                return null;
            
            if (SessionCollection.ContainsKey(username))
            {
                DebugLog("Cache", "Found vaultSession");
                return SessionCollection[username];
            }

            return null;
        }

        public static bool HasVaultPassword(string username)
        {
            return IsInitialized && PasswordCollection.ContainsKey(username);
        }

        public static bool HasVaultSession(string username)
        {
            return IsInitialized && SessionCollection.ContainsKey(username);
        }
        
        /// <summary>
        /// Replaces the vault with whatever CreateVault returns, which is null when the account
        /// name is empty, the login dialog is canceled or login fails, so callers must check
        /// IsInitialized or AccountList afterwards.
        /// </summary>
        public static void Init(CredentialsConnection credentialsConnection)
        {
            DebugLog("Service", DebugPrefix + "Init");
            _passwordBoxVault = CreateVault(credentialsConnection);
            DebugLog("Service", DebugPrefix + "Init complete");
        }

        /// <summary>
        /// Prompt the user with the dialog, and return the selected item
        /// </summary>
        /// <param name="credentialConnection"></param>
        /// <returns></returns>
        public static Account SelectPasswordBoxEntry(CredentialsConnection credentialConnection)
        {
            DebugLog("Service", DebugPrefix + "SelectEntry");
            // Initializes lazily with this connection's credentials; if that attempt leaves no
            // vault, AccountList returns null and the method stops before any dialog.
            if (!IsInitialized)
            {
                Init(credentialConnection);
            }

            var accounts = AccountList();
            if (accounts == null)
            {
                LogError("Unable to SelectPasswordBoxEntry since the user is not logged in.");
                return null;
            }

            // The dialog yields a cancel flag and the chosen entry's UuId, which is then looked up
            // in the vault to obtain the Account.
            var result = UIService.ShowSelectPasswordBoxEntry(credentialConnection);
            if (result.Canceled)
            {
                DebugLog("Service", DebugPrefix + "SelectEntry completed.");
                return null;
            }

            Account account;
            // False here means the vault has no account with that id or GetAccount threw
            // InvalidOperationException.
            if (!TryGetItem(result.UuId, out account))
            {
                LogError("Unable to SelectPasswordBoxEntry since we could not find the item by UUId '" +
                                    credentialConnection.PasswordBoxName);

                UIService.ShowMessage(MsgResources.UnableToLoadPasswordBoxEntryHasItBeenDeleted);
                return null;
            }
            
            DebugLog("Service", DebugPrefix + "SelectEntry complete");
            return account;
        }

        /// <summary>
        /// Abstraction layer to the vault itself.
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="account"></param>
        /// <returns></returns>
        public static bool TryGetItem(string accountId, out Account account)
        {
            // Sits outside the try block, so calling this without a vault throws rather than
            // returning false.
            CheckInitialization();

            account = null;
            try
            {
                var entry = _passwordBoxVault.GetAccount(accountId);
                if (entry != null)
                {
                    account = entry;
                    return true;
                }
            }
            catch (InvalidOperationException)
            {
                // Only InvalidOperationException from the vault lookup is mapped to false; any
                // other exception type propagates to the caller.
                return false;
            }

            return false;
        }

        private static void CheckInitialization()
        {
            if (!IsInitialized)
                throw new InvalidOperationException("PasswordBoxManager is not initialized.");
        }

        private static void ClearVaultSession()
        {
            SessionCollection.Clear();
        }

        private static string GetFailureReasonText(LoginException.FailureReason reason)
        {
            // Maps known login failures to localized texts; ServerError and any reason not listed
            // fall back to the enum member's name.
            switch (reason)
            {
                case LoginException.FailureReason.LoginError_VaultNotFoundOrAccessDenied:
                    return MsgResources.PasswordBoxExceptionMessage_InvalidCredentials;
                case LoginException.FailureReason.ErrorReadingResponse:
                    return MsgResources.PasswordBoxExceptionMessage_InvalidResponse;
                case LoginException.FailureReason.ServerError:
                    return reason.ToString();
                case LoginException.FailureReason.UnknownError:
                    return MsgResources.PasswordBoxExceptionMessage_FailedForAnUnknownReason;
                default:
                    return reason.ToString();
            }
        }

        /// <summary>
        /// Return an allocated PasswordBox vault.
        /// </summary>
        /// <returns></returns>
        private static Vault CreateVault(CredentialsConnection credentialsConnection)
        {
            DebugLog("Service", DebugPrefix + "CreateVault");

            // Runs before the empty-name check, so even an attempt that stops there leaves a
            // length-only trace in the debug log.
            LogMaskedCredentials(credentialsConnection.PasswordBoxAccountName, credentialsConnection.PasswordBoxPassword);

            // With no account name no login is attempted and Init ends with a null vault.
            if (string.IsNullOrEmpty(credentialsConnection.PasswordBoxAccountName))
            {
                DebugLog("Service", DebugPrefix + "CreateVault return null");

                return null;
            }
                

            Vault onePasswordVault = null;
            try
            {
                onePasswordVault = SetVaultCredential(credentialsConnection);

                return onePasswordVault;
            }
            catch (Exception e)
            {
                // Catches everything thrown by SetVaultCredential, including a LoginException from
                // the cached-password or stored-password branches, logs it and only its direct
                // inner exception, then shows a generic message and returns null.
                LogError(e);

                if (e.InnerException != null)
                {
                    Exception current = e.InnerException;
                    if (current != null)
                    {
                        LogError(current);
                    }
                }

                UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog, false);
                return null;
            }
        }

        private static Vault Login(string username, string password)
        {
            DebugLog(DebugPrefix + "Login", string.Empty);

            // When a session entry exists for this user and Vault.Create returns null, the entry
            // is overwritten with null while the key stays, so HasVaultSession still reports true
            // but GetVaultSession returns null.
            if (GetVaultSession(username) != null)
            {
                var vault = Vault.Create(username, password);
                if (vault == null)
                {
                    AddVaultSession(username, null);
                }

                return vault;
            }
            else
            {
                var vault = Vault.Create(username, password);

                if (vault != null)
                    AddVaultSession(username, null);

                return vault;
            }
        }

        /// <summary>
        /// Logs random identifiers that only carry the lengths of the credentials.
        /// </summary>
        private static void LogMaskedCredentials(string username, string password)
        {
            var safeUsername = username ?? string.Empty;
            var safePassword = password ?? string.Empty;

            // A GUID in D format is 8-4-4-4-12 hex digits with dashes, so Substring(9, 4) is the
            // second group; it is replaced by the length padded to four digits, e.g. a
            // five-character username turns aaaaaaaa-bbbb-... into aaaaaaaa-0005-..., a value that
            // differs per call and carries only the length.
            var usernameMask = Guid.NewGuid().ToString("D");
            var usernameSegment = usernameMask.Substring(9, 4);
            usernameMask = usernameMask.Replace(usernameSegment, safeUsername.Length.ToString("D4"));

            var passwordMask = Guid.NewGuid().ToString("D");
            var passwordSegment = passwordMask.Substring(9, 4);
            passwordMask = passwordMask.Replace(passwordSegment, safePassword.Length.ToString("D4"));

            DebugLog("Service", usernameMask + " / " + passwordMask);
        }
        
        /// <summary>
        /// Writes "prefix - category - data" through LogManager at DebugLevel.Status; every message
        /// gets DebugPrefix here, in addition to any prefix the caller put into data.
        /// </summary>
        private static void DebugLog(string messageCategory, string data)
        {
            LogManager.LogDebug(string.Format("{0} - {1} - {2}", DebugPrefix, messageCategory, data), DebugLevel.Status, false);
        }

        private static void LogError(string message)
        {
            // Sends the message both to the debug trace and to LogManager's silent error log.
            DebugLog("Error", message);
            LogManager.LogSilentError(message);
        }

        private static void LogError(Exception exception)
        {
            DebugLog("Error", exception.Message);
            LogManager.LogSilentError(exception);
        }

        /// <summary>
        /// Tries login sources in priority order: a cached password for the account, then the login
        /// dialog when prompting is forced or no password is stored, then the stored password; each
        /// branch assigns the vault field itself, and Init assigns the same returned value again.
        /// </summary>
        private static Vault SetVaultCredential(CredentialsConnection credentialsConnection)
        {
            DebugLog("Service", DebugPrefix + "SetVaultCredential");

            // HasVaultPassword also requires a vault to exist, so this cached branch is taken only
            // when a vault is already set at the time of the call.
            if (HasVaultPassword(credentialsConnection.PasswordBoxAccountName))
            {
                DebugLog("Service", DebugPrefix + "SetVaultCredential use cached password");
                // SecureStringToString turns the cached SecureString back into plain text because
                // Login takes a string.
                _passwordBoxVault = Login(credentialsConnection.PasswordBoxAccountName,
                    PasswordCollection[credentialsConnection.PasswordBoxAccountName].SecureStringToString());
                return _passwordBoxVault;
            }
            
            if (credentialsConnection.PasswordBoxAlwaysPromptForPassword ||
                string.IsNullOrEmpty(credentialsConnection.PasswordBoxPassword))
            {
                DebugLog("Service", DebugPrefix + "SetVaultCredential use login window");
                var result = UIService.ShowPasswordBoxLogin(credentialsConnection.PasswordBoxAccountName);

                if (!result.Canceled)
                {
                    DebugLog("Service", DebugPrefix + "SetVaultCredential result ok");

                    try
                    {
                        // Written back to the connection before logging in, so the typed
                        // passphrase stays on the connection even if Login throws.
                        credentialsConnection.PasswordBoxPassword = result.Passphrase;

                        _passwordBoxVault = Login(credentialsConnection.PasswordBoxAccountName, result.Passphrase);
                        // Cached only after the vault field is assigned, because AddVaultPassword
                        // throws InvalidOperationException when no vault is set.
                        AddVaultPassword(credentialsConnection.PasswordBoxAccountName, result.Passphrase.ToSecureString());

                        return _passwordBoxVault;
                    }
                    catch (LoginException e)
                    {
                        // Logs the exception and its reason code, then shows the mapped reason
                        // text; the dialog's return value is not used and null is returned.
                        LogError(e);
                        LogError(e.Reason.ToString());

                        var reason = GetFailureReasonText(e.Reason);

                        var toContinue = UIService.ShowErrorMessage(reason, false);
                        return null;
                    }
                }

                DebugLog("Service", "SetVaultCredential result canceled");
                return null;
            }

            DebugLog("Service", DebugPrefix + "SetVaultCredential connect using provided credential ");
            // No cached password and no prompt required: logs in with the password stored on the
            // connection.
            _passwordBoxVault =
                Login(credentialsConnection.PasswordBoxAccountName, credentialsConnection.PasswordBoxPassword);

            return _passwordBoxVault;
        }

        public enum PasswordBoxStatus
        {
            Running,
            NotInstalled,
            NotRunning,
            UserAbort,
            WrongVersion,
        }
    }
}
