/*
 * Keeps one process-wide LastPass vault plus per-account caches of passwords and sessions, and
 * drives the login dialogs that produce them. Init calls InitVault, which picks a login path from
 * the connection's two-factor mode. Each path tries a cached or saved password, prompts the user
 * when needed, and stores the resulting vault in m_vault, which every static member shares.
 * Successful prompted logins add the password to m_password, and the cache-aware login helpers
 * store sessions in m_sessionsDictionary. Most failures are logged, shown as a message and end the
 * path with null, which leaves IsInitialized false; Init or SelectLastPassEntry must run before
 * the members that call ThrowIfNotInit.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Core;
using LastPassManagement;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System.Net;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class LastPassManager
    {
		public enum LastPassStatus
		{
			Running,
			NotInstalled,
			NotRunning,
			UserAbort,
			WrongVersion
		}

        #region Members

        /// <summary>
        /// Adebug prepends this to every debug line, and most callers also put it into the source
        /// text.
        /// </summary>
        private const string m_debugTag = "LastPassManager.";

        /// <summary>
        /// The single vault shared by all members, where null means not initialized. The login
        /// helpers assign it directly as well as returning it, and Init then overwrites it with
        /// InitVault's result.
        /// </summary>
        private static LastPassManagement.Vault m_vault;

        /// <summary>
        /// Vault passwords keyed by LastPass account name, added only after a prompted login.
        /// ClearVault leaves them in place; only ClearPasswordCache or ClearAll empties this
        /// dictionary.
        /// </summary>
        private static readonly Dictionary<string, SecureString> m_password = new Dictionary<string, SecureString>();
		/// <summary>
		/// Sessions keyed by account name, filled by the cache-aware login helpers so that a later
		/// login can reopen one. An entry may hold null after a cached session failed to produce a
		/// vault.
		/// </summary>
		private static readonly Dictionary<string, LastPassManagement.Session> m_sessionsDictionary = new Dictionary<string, LastPassManagement.Session>();

        #endregion

		public static bool IsInitialized { get { return m_vault != null; }}

        #region Public

		public static IEnumerable<Account> AccountList()
		{
			// Returns null rather than throwing when no vault is loaded, and SelectLastPassEntry
			// treats that null as its cancel signal.
			if (m_vault == null)
				return null;

			return m_vault.Accounts;
		}

        public static void AddVaultPassword(string username, SecureString password)
        {
            // Requires a vault, so login paths store the password only after a login call has
            // assigned m_vault.
            ThrowIfNotInit();

            // A repeated name replaces the earlier SecureString, so each account keeps at most one
            // cached password.
            if (m_password.ContainsKey(username))
            {
                Adebug(string.Format("{0} - Replaced password", m_debugTag), "AddVaultPassword");
                m_password[username] = password;
            }
            else
            {
                Adebug(string.Format("{0} - Added password", m_debugTag), "AddVaultPassword");
                m_password.Add(username, password);
            }
        }

        public static void AddVaultSession(string username, LastPassManagement.Session session)
        {
			// An existing name is overwritten even by a null session, which is how a session that
			// failed to reopen gets blanked. A null session for a new name is not stored. Unlike
			// AddVaultPassword, this method has no init check.
			if (m_sessionsDictionary.ContainsKey(username))
			{
				Adebug(string.Format("{0} - Replaced session", m_debugTag), "AddVaultSession");
				m_sessionsDictionary[username] = session;
			}
			else if (session != null)
			{
				Adebug(string.Format("{0} - Added session", m_debugTag), "AddVaultSession");
				m_sessionsDictionary.Add(username, session);
			}
        }

        public static void ClearAll()
        {
            Adebug(string.Format("{0} - ClearAll", m_debugTag), "ClearCache");
            ClearPasswordCache();
            ClearSessionCache();
            ClearVault();
        }

        public static void ClearPasswordCache()
        {
            m_password.Clear();
        }

        public static void ClearVault()
        {
            // Only drops the vault. Cached passwords and sessions remain, but the Has and Get
            // members ignore or reject them until a vault is loaded again.
            m_vault = null;
        }

        public static string GetMobilePortalUUID()
        {
            // The ID is generated once and then kept in the options, so later calls return the
            // stored value instead of a new one.
            if (string.IsNullOrEmpty(OptionManager.OptionExtension.MobPortID))
            {
                var guid = Guid.NewGuid();
                // Two GUIDs in N format give 32 hex digits each, 64 in all. The substring keeps
                // the first 45, so the stored ID is always 45 lowercase hex characters.
                string MobPortID = guid.ToString("N") + Guid.NewGuid().ToString("N");
                MobPortID = MobPortID.ToLowerInvariant();
                MobPortID = MobPortID.Substring(0, 45);

                OptionManager.OptionExtension.MobPortID = MobPortID;
                OptionManager.SaveOptionExtension();
            }
            return OptionManager.OptionExtension.MobPortID;
        }

        public static SecureString GetVaultPassword(string username)
        {
            // Throws when no vault is loaded; otherwise an unknown name yields null.
            ThrowIfNotInit();

            if (m_password.ContainsKey(username))
            {
                Adebug(string.Format("{0} - Retrieved password", m_debugTag), "GetVaultPassword");
                return m_password[username];
            }

            return null;
        }

        public static Session GetVaultSession(string username)
        {
            // Returns null whenever m_vault is null, even when a session is cached. A login run
            // while no vault is loaded therefore takes the fresh-login branch of
            // LoginDaldevelCaches.
            if (!IsInitialized)
                return null;

            if (m_sessionsDictionary.ContainsKey(username))
            {
                Adebug(string.Format("{0} - Retrieved session", m_debugTag), "GetVaultSession");
                return m_sessionsDictionary[username];
            }
            return null;
        }

        public static bool HasVaultPassword(string username)
        {
            // Returns false before init even if m_password holds the name. The cached-password
            // branches of the login paths therefore run only when a vault is already loaded.
            if (IsInitialized)
                return m_password.ContainsKey(username);
            return false;
        }

        public static bool HasVaultSession(string username)
        {
            return IsInitialized && m_sessionsDictionary.ContainsKey(username);
        }

        public static void Init(CredentialsConnection credentialsConnection)
        {
            Adebug(string.Format("{0} - Init", m_debugTag), "Init");

            // A failed or cancelled login returns null here, which sets IsInitialized back to
            // false even if a vault was loaded before.
            m_vault = InitVault(credentialsConnection);

            Adebug(string.Format("{0} - Init", m_debugTag), "Init");

        }

        public static Account SelectLastPassEntry(CredentialsConnection credentialConnection)
        {
            Adebug(string.Format("{0} - SelectLastPassEntry", m_debugTag), "Init");
            // Logs in lazily. If that fails, AccountList below returns null and the selection is
            // abandoned.
            if (!IsInitialized) Init(credentialConnection);

            if (AccountList() == null)
            {
                DebugFileLog("Last Pass Account List is null => Canceled");
                return null;
            }

            // The dialog receives the connection and returns the chosen entry's UuId, which is
            // then looked up again in the vault.
            var selectLastPassResult = UIService.ShowSelectLastPassEntry(credentialConnection);

            if (selectLastPassResult.Canceled)
            {
                Adebug(string.Format("{0} - SelectLastPassEntry canceled", m_debugTag), "Init");
                return null;
            }


			// If the vault no longer yields an account for that id, the user is told the entry
			// could not be loaded and null is returned.
			if (!TryGetItem(selectLastPassResult.UuId, out Account account))
			{
                DebugFileLog("Cannot find account for Uuid:" + credentialConnection.LastPassName);
                UIService.ShowMessage(MsgResources.UnableToLoadLastPassEntryHasItBeenDeleted);
                return null;
            }

            Adebug(string.Format("{0} - SelectLastPassEntry completed", m_debugTag), "Init");
            return account;

        }

        public static bool TryGetItem(string accountId, out LastPassManagement.Account account)
        {
            // Throws when uninitialized. Otherwise, a null result or an InvalidOperationException
            // from GetAccount both give false with account set to null, and any other exception
            // reaches the caller.
            ThrowIfNotInit();

            account = null;
            try
            {
                LastPassManagement.Account item = m_vault.GetAccount(accountId);
                if (item != null)
                {
                    account = item;
                    return true;
                }
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            return false;
        }

        #endregion

        #region Private methods

        private static void ThrowIfNotInit()
        {
            // Guards the members that have no neutral value to return when there is no vault.
            if (!IsInitialized)
                throw new InvalidOperationException("You must call init before calling this property");
        }

        private static void ClearSessionCache()
        {
            m_sessionsDictionary.Clear();
        }
        
        /// <summary>
        /// AskForGoogleId
        /// </summary>
        /// <returns>null if user cancel MessageBox</returns>
        private static TwoFactorAuthenticatorOptions AskForGoogleId()
        {
            Adebug(string.Format("{0} - AskForGoogleId", m_debugTag), "Init");

            // Cancel yields null, which LoginSimple treats as abandoning the login without showing
            // an error.
            var loginResult = UIService.ShowGoogleAuthenticatorLogin(MsgResources.LastPassGoogleTwoFactorTitle);

            if (!loginResult.Canceled)
            {
                Adebug(string.Format("{0} - AskForGoogleId completed", m_debugTag), "Init");
                var twoFactorAuthenticatorOption = new TwoFactorAuthenticatorOptions() { Key = loginResult.Key, TrustThisDevice = loginResult.TrustThisDevice };
                return twoFactorAuthenticatorOption;
            }

            //user canceled dialog
            Adebug(string.Format("{0} - AskForGoogleId canceled", m_debugTag), "Init");
            return null;
        }

        private static string ConvertFaillureReasonToResourceText(LoginException.FailureReason reason)
        {
            // Maps each known failure reason to a message resource; any reason not listed falls
            // back to its enum name.
            switch (reason)
            {
                case LoginException.FailureReason.InvalidUserName:
                    return MsgResources.LastPassExceptionMessage_InvalidUserName;
                case LoginException.FailureReason.InvalidPassword:
                    return MsgResources.LastPassExceptionMessage_InvalidPasword;
                case LoginException.FailureReason.InvalidGoogleAuthenticatorCode:
                    return MsgResources.LastPassExceptionMessage_InvalidGoogleAuthenticatorCode;
                case LoginException.FailureReason.InvalidYubikeyCode:
                    return MsgResources.LastPassExceptionMessage_InvalidYubikeyCode;
                case LoginException.FailureReason.OutOfBandAuthenticationRequired:
                    return MsgResources.LastPassExceptionMessage_OutOfBandAuthenticationRequired;
                case LoginException.FailureReason.OutOfBandAuthenticationFailed:
                    return MsgResources.LastPassExceptionMessage_OutOfBandAuthenticationFailed;
                case LoginException.FailureReason.OtherError:
                    return MsgResources.LastPassExceptionMessage_OtherError;
                case LoginException.FailureReason.UnknownError:
                    return MsgResources.LastPassExceptionMessage_UnknownError;
                case LoginException.FailureReason.MobileRestricted:
                    // This message embeds the mobile portal ID, so a call here may generate and
                    // save one if none exists yet.
                    return String.Format(MsgResources.LastPassExceptionMessage_MobileRestricted, GetMobilePortalUUID());
                case LoginException.FailureReason.UnknownResponseSchema:
                    return MsgResources.LastPassExceptionMessage_UnknownResponseSchema;
                case LoginException.FailureReason.InvalidResponse:
                    return MsgResources.LastPassExceptionMessage_InvalidResponse;
                case LoginException.FailureReason.WebException:
                    return MsgResources.LastPassExceptionMessage_WebException;
                default:
                    return reason.ToString();
            }
        }


        /// <summary>
        /// Initialize the Object's Vault LastPass
        /// </summary>
        /// <param name="credentialsConnection"></param>
        /// <returns></returns>
        private static LastPassManagement.Vault InitVault(CredentialsConnection credentialsConnection)
        {

            Adebug(string.Format("{0} - InitVault", m_debugTag), "InitVault");
            // Logs only the lengths of the name and password, hidden inside random GUIDs, before
            // the name is validated.
            LogDebugCredentials(credentialsConnection.LastPassAccountName, credentialsConnection.LastPassPassword);
            // With no account name, no login is attempted and Init stores null.
            if (string.IsNullOrEmpty(credentialsConnection.LastPassAccountName))
            {
                Adebug(string.Format("{0} - InitVault canceled", m_debugTag), "InitVault");
                return null;
            }

            try
            {
                Adebug(string.Format("{0} - InitVault step", m_debugTag), "InitVault");
                // None and Authenticator share one path. It first logs in with the password alone
                // and asks for an authenticator code only when that attempt fails with
                // InvalidGoogleAuthenticatorCode.
                switch (credentialsConnection.LastPassTwoFactorAuthenticationMode)
                {
                    case LastPassTwoFactorAuthenticationType.None:
                    case LastPassTwoFactorAuthenticationType.Authenticator:
                        return LoginTwoFactorAuthenticator(credentialsConnection);
                    case LastPassTwoFactorAuthenticationType.Yubikey:
                        return LoginYubikey(credentialsConnection);
                    case LastPassTwoFactorAuthenticationType.DuoSecurity:
                        return LoginDuo(credentialsConnection);
                    // Any other mode is not handled and yields null.
                    default:
                        Adebug(string.Format("{0} - InitVault Switch default", m_debugTag), "InitVault");
                        Adebug(string.Format("{0} - InitVault canceled", m_debugTag), "InitVault");
                        return null;
                }

            }
            catch (FetchException ex)
            {
                // Fetch failures are logged together with their WebException cause, if there is
                // one. The user then sees a generic message that points to the log.
                DebugFileLog(ex);

                if (ex.InnerException != null)
                {
                    var webEx = ex.InnerException as WebException;
                    if (webEx != null) DebugFileLog(webEx);
                }

                UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog, true);
                return null;
            }
            catch (LoginException ex)
            {
                // Login failures that the login paths did not handle themselves get a message
                // specific to their reason.
                DebugFileLog(ex);
                DebugFileLog(ex.Reason.ToString());
                var reason = ConvertFaillureReasonToResourceText(ex.Reason);
                UIService.ShowErrorMessage(reason, true);
                return null;
            }
            catch (Exception e)
            {
                // Any other exception is logged with its inner exception and reported with the
                // generic message.
                DebugFileLog(e);

                if (e.InnerException != null)
                {
                    var inner = e.InnerException;
                    if (inner != null) DebugFileLog(inner);
                }

                UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog, true);
                return null;
            }
        }

        /// <summary>
        /// Attempts to get a hold of a session in the cache first
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        private static Vault LoginDaldevelCaches(string username, string password, TwoFactorAuthenticatorOptions options)
        {
            Adebug(string.Format("{0} - LoginDaldevelCaches", m_debugTag), string.Empty);

            // A cached session is tried first; Vault.Create with a session takes neither the
            // portal ID nor the options.
            Session session = GetVaultSession(username);
            if (session != null)
            {
                m_vault = Vault.Create(session, username, password);
                if (m_vault == null) //if nothing could be created with the session, delete it
                {
                    // Overwrites the cached entry with null, so GetVaultSession returns null next
                    // time and a fresh login is made. HasVaultSession still reports the name.
                    AddVaultSession(username, null);
                }

                return m_vault;
            }
            else
            {
                // The ref argument receives the new session, which is cached only when a vault was
                // created.
                m_vault = Vault.Create(username, password, GetMobilePortalUUID(), options, ref session);
                if (m_vault != null)
                {
                    //cache session on new login
                    AddVaultSession(username, session);
                }
                return m_vault;
            }

        }
        
        /// <summary>
        /// Attempts to get a hold of a session in the cache first
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private static Vault LoginDaldevelCaches(string username, string password)
        {
            Adebug(string.Format("{0} - LoginDaldevelCaches", m_debugTag), string.Empty);
            // Same flow as the overload above but without two-factor options. It works on a local
            // variable and leaves m_vault to the caller.
            Session session = GetVaultSession(username);
            
            if (session != null)
            {
                var vault = Vault.Create(session, username, password);
                if (vault == null) //if nothing could be created with the session, delete it
                    AddVaultSession(username, null);
                return vault;
            }
            else
            {
                // Null options mean no second factor is sent; the Duo path uses this overload.
                var vault = Vault.Create(username, password, GetMobilePortalUUID(), null, ref session);
                if (vault != null) //cache session on new login
                    AddVaultSession(username, session);
                return vault;
            }
        }

        /// <summary>
        /// Basic username / password login
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private static Vault LoginSimple(string username, string password)
        {
            Adebug(string.Format("{0} - LoginSimple", m_debugTag), "InitVault");

            // First attempt - Automatic Login
            try
            {
                // The first try sends no second factor. Any LoginException is handled below, and
                // other exceptions go up to InitVault.
                m_vault = LoginDaldevelCaches(username, password, null);
                Adebug(string.Format("{0} - InitVault Normal Login completed", m_debugTag), "InitVault");
                return m_vault;
            }
            catch (LoginException ex)
            {
                // Only InvalidGoogleAuthenticatorCode continues to the prompt. Every other reason
                // is shown to the user and ends the login with null.
                if (ex.Reason == LoginException.FailureReason.InvalidGoogleAuthenticatorCode)
                {
                    Adebug(string.Format("{0} - InitVault Normal Login Failed with username / password only, asking for google authenticator", m_debugTag), "InitVault");
                }
                else
                {
                    DebugFileLog(ex);
                    DebugFileLog(ex.Reason.ToString());
                    var reason = ConvertFaillureReasonToResourceText(ex.Reason);
                    UIService.ShowErrorMessage(reason, true);
                    return null;
                }

            }

            // 2nd attempt - Google Authenticator
            try
            {
                Adebug(string.Format("{0} - InitVault step", m_debugTag), "InitVault");

                // Null means the dialog was cancelled, so the method returns null without showing
                // an error.
                var options = AskForGoogleId();

                if (options == null)
                    return null;

                // The code and trust flag travel in options. If a session is cached for the name,
                // that session is tried instead and the options are not used.
                m_vault = LoginDaldevelCaches(username, password, options);
                Adebug(string.Format("{0} - InitVault Google Auth completed", m_debugTag), "InitVault");
                return m_vault;
            }
            catch (LoginException ex)
            {
                // A failed second attempt is final; there is no further retry.
                DebugFileLog(ex);
                DebugFileLog(ex.Reason.ToString());
                var reason = ConvertFaillureReasonToResourceText(ex.Reason);
                UIService.ShowErrorMessage(reason, true);
                return null;
            }
        }

        /// <summary>
        /// Yubikey login
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private static Vault LoginYubikey(string username, string password)
        {
            // Receives the session from each attempt so it can be logged out right away. Yubikey
            // logins neither read nor fill the session cache.
            Session session = null;

            Adebug(string.Format("{0} - LoginYubikey", m_debugTag), "InitVault");

            // First attempt - Automatic Login
            try
            {
                m_vault = LoginYubikeyAttempt(username, password, null, ref session);
                // The session is closed as soon as the vault has been created, so only the vault
                // is kept.
                if (session != null)
                {
                    Vault.Logout(session);
                }

                Adebug(string.Format("{0} - LoginYubikey completed", m_debugTag), "InitVault");

                return m_vault;
            }
            catch (LoginException ex)
            {
                // Only InvalidYubikeyCode leads to the Yubikey prompt. Other reasons are shown to
                // the user and end the login with null.
                if (ex.Reason == LoginException.FailureReason.InvalidYubikeyCode)
                {
                    Adebug(string.Format("{0} - LoginYubikey - Normal Login Failed with username / password only, asking for yubikey", m_debugTag), "InitVault");
                }
                else
                {
                    DebugFileLog(ex);
                    DebugFileLog(ex.Reason.ToString());
                    var reason = ConvertFaillureReasonToResourceText(ex.Reason);
                    UIService.ShowErrorMessage(reason, true);
                    return null;
                }

            }

            // 2nd attempt - Yubikey
            try
            {
                Adebug(string.Format("{0} - LoginYubikey step", m_debugTag), "InitVault");

                var options = AskForYubikey();

                if (options == null)
                    return null;

                // Repeats the login with the key and trust flag entered in the prompt.
                m_vault = LoginYubikeyAttempt(username, password, options, ref session);
                Adebug(string.Format("{0} - LoginYubikey completed", m_debugTag), "InitVault");
                if (session != null)
                {
                    Vault.Logout(session);
                }

                return m_vault;
            }
            catch (LoginException ex)
            {
                DebugFileLog(ex);
                DebugFileLog(ex.Reason.ToString());
                var reason = ConvertFaillureReasonToResourceText(ex.Reason);
                UIService.ShowErrorMessage(reason, true);
                return null;
            }
        }

        /// <summary>
        /// Yubikey login prompt
        /// </summary>
        /// <returns>null if cancelled</returns>
        private static TwoFactorAuthenticatorOptions AskForYubikey()
        {
            Adebug(string.Format("{0} - AskForYubikey", m_debugTag), "InitVault");
            // Cancel yields null, which LoginYubikey treats as abandoning the login without an
            // error.
            var loginResult = UIService.ShowYubikeyLogin();

            if (!loginResult.Canceled)
            {
                Adebug(string.Format("{0} - AskForYubikey completed", m_debugTag), "InitVault");
                var twoFactorAuthenticatorOption = new TwoFactorAuthenticatorOptions() { Key = loginResult.Key, TrustThisDevice = loginResult.TrustThisDevice };
                return twoFactorAuthenticatorOption;
            }
            //user canceled dialog
            Adebug(string.Format("{0} - AskForYubikey", m_debugTag), "InitVault");
            return null;
        }

        private static void LogDebugCredentials(string username, string password)
        {
            // Null inputs count as length 0.
            var resolvedUsername = username ?? String.Empty;
            var resolvedPassword = password ?? String.Empty;

            string guid1 = Guid.NewGuid().ToString();
            // Characters 9 to 12 of a default-format GUID are its second group. Replace swaps
            // every occurrence of that group for the length, so for a 7-character name the group
            // becomes 7.
            var shortened1 = guid1.Substring(9, 4);
            var length = resolvedUsername.Length.ToString();
            guid1 = guid1.Replace(shortened1, length);

            string guid2 = Guid.NewGuid().ToString();
            var shortened2 = guid2.Substring(9, 4);
            // The password length goes into a second random GUID in the same way, so the log shows
            // lengths but neither value.
            var length2 = resolvedPassword.Length.ToString();
            guid2 = guid2.Replace(shortened2, length2);

            Adebug(string.Format("{0} - Amb Credentials", m_debugTag), string.Format("{0} - {1}", guid1, guid2));
        }

        private static void Adebug(string source, string message)
        {
            LogManager.LogDebug(string.Format("{0} {1} {2}", m_debugTag, source, message), DebugLevel.Debug, false);
        }

        private static void DebugFileLog(string message)
        {
            // Writes to the debug log and also to the silent error log, without showing any
            // message to the user.
            Adebug(m_debugTag, message);
            LogManager.LogSilentError(message);
        }

        private static void DebugFileLog(Exception exception)
        {
            // Only the exception message goes to the debug log; the whole exception goes to the
            // silent error log.
            Adebug(m_debugTag, exception.Message);
            LogManager.LogSilentError(exception);
        }

        /// <summary>
        /// The id won't be required
        /// The vault password might be found in our property.  => One pop to validate password (Save temporarely if needed)
        /// If not found, Ask the End User => one pop 
        /// </summary>
        /// <param name="credentialsConnection"></param>
        /// <returns></returns>
        private static LastPassManagement.Vault LoginDuo(CredentialsConnection credentialsConnection)
        {
            Adebug(string.Format("{0} - LoginDuo", m_debugTag), "InitVault");

            // A password cached by an earlier successful prompt is used first, but only while a
            // vault is loaded. A LoginException from this call is not caught here and reaches
            // InitVault.
            if (HasVaultPassword(credentialsConnection.LastPassAccountName))
            {
                Adebug(string.Format("{0} - LoginDuo Found cached password", m_debugTag), "InitVault");
                m_vault = LoginDaldevelCaches(credentialsConnection.LastPassAccountName, m_password[credentialsConnection.LastPassAccountName].SecureStringToString());
                return m_vault;
            }
			else
			{
				// The user is prompted when the connection asks to always prompt or holds no saved
				// password.
				if (credentialsConnection.LastPassAlwaysPromptForPassword || string.IsNullOrEmpty(credentialsConnection.LastPassPassword))
				{
					Adebug(string.Format("{0} - LoginDuo Ask password from user", m_debugTag), "InitVault");
					var result = UIService.ShowLastPassLogin(credentialsConnection.LastPassAccountName);

					if (result.Canceled)
					{
						Adebug(string.Format("{0} - LoginDuo Ask password from user was cancelled", m_debugTag), "InitVault");
						return null;
					}
					else
					{
						Adebug(string.Format("{0} - LoginDuo Ask password from user OK", m_debugTag), "InitVault");

						try
						{
							// The typed passphrase is written back to the connection before the
							// login is tried.
							credentialsConnection.LastPassPassword = result.Passphrase;
							m_vault = LoginDaldevelCaches(credentialsConnection.LastPassAccountName, result.Passphrase);
							// Called after the login call has assigned m_vault, which
							// AddVaultPassword's init check depends on.
							AddVaultPassword(credentialsConnection.LastPassAccountName, result.Passphrase.ToSecureString()); //we've logged in fine
							return m_vault;
						}
						catch (LoginException ex)
						{
							LogService.LogSilentError(ex);
							LogService.LogSilentError(ex.Reason.ToString());
							var reason = ConvertFaillureReasonToResourceText(ex.Reason);
							UIService.ShowErrorMessage(reason, true);
							return null;
						}
					}
				}
				else
				{
					//user defined a saved password and we don't want to prompt
					Adebug(string.Format("{0} - LoginDuo Using saved password", m_debugTag), "InitVault");
					// The saved password is used directly and is not added to m_password.
					m_vault = LoginDaldevelCaches(credentialsConnection.LastPassAccountName, credentialsConnection.LastPassPassword);
					return m_vault;
				}
			}
        }

        /// <summary>
        /// The id won't be required
        /// The vault password might be found in our property.  => One pop to validate password (Save temporarely if needed)
        /// If not found, Ask the End User => one pop 
        /// </summary>
        /// <param name="credentialsConnection"></param>
        /// <returns></returns>
        private static LastPassManagement.Vault LoginTwoFactorAuthenticator(CredentialsConnection credentialsConnection)
        {
            Adebug(string.Format("{0} - LoginTwoFactorAuthenticator", m_debugTag), "InitVault");

            if (HasVaultPassword(credentialsConnection.LastPassAccountName))
            {
                Adebug(string.Format("{0} - LoginTwoFactorAuthenticator - Found cached password", m_debugTag), "InitVault");
                // On null, LoginSimple has already shown its error, and the code falls through to
                // the prompt or saved-password steps below.
                m_vault = LoginSimple(credentialsConnection.LastPassAccountName, m_password[credentialsConnection.LastPassAccountName].SecureStringToString());
				if (m_vault != null)
					return m_vault;
			}

			// The user is prompted when the connection asks to always prompt or holds no saved
			// password; otherwise the saved password is used at the end.
			if (credentialsConnection.LastPassAlwaysPromptForPassword || String.IsNullOrEmpty(credentialsConnection.LastPassPassword))
			{
                Adebug(string.Format("{0} - LoginTwoFactorAuthenticator - Ask password from user", m_debugTag), "InitVault");

				if (credentialsConnection.LastPassAlwaysPromptForPassword)
				{
					Adebug(string.Format("{0} - LoginTwoFactorAuthenticator - Always prompt for password", m_debugTag), "InitVault");
				}
				else
				{
					Adebug(string.Format("{0} - LoginTwoFactorAuthenticator - Next login will prompt for password", m_debugTag), "InitVault");
				}

                var result = UIService.ShowLastPassLogin(credentialsConnection.LastPassAccountName);

                if (!result.Canceled)
                {
                    Adebug(string.Format("{0} - InitVault Ask password from user OK", m_debugTag), "InitVault");
                    // The passphrase is written back to the connection even if the login then
                    // fails.
                    credentialsConnection.LastPassPassword = result.Passphrase;
                    m_vault = LoginSimple(credentialsConnection.LastPassAccountName, result.Passphrase);

                    if (m_vault != null)
                    {
                        // Only a login that produced a vault caches the password.
                        AddVaultPassword(credentialsConnection.LastPassAccountName, result.Passphrase.ToSecureString()); //we've logged in fine
                        return m_vault;
                    }
                    else
                    {
                        Adebug(string.Format("{0} - LoginTwoFactorAuthenticator - Login Session not valid", m_debugTag), "InitVault");
                        return null;
                    }
                }

                Adebug(string.Format("{0} - LoginTwoFactorAuthenticator - Ask password from user was cancelled", m_debugTag), "InitVault");
                return null;

            }

            Adebug(string.Format("{0} - LoginTwoFactorAuthenticator - Using saved password", m_debugTag), "InitVault");
            // The saved password is not added to m_password on this path.
            return LoginSimple(credentialsConnection.LastPassAccountName, credentialsConnection.LastPassPassword);
        }



        /// <summary>
        /// The id won't be required
        /// The vault password might be found in our property.  => One pop to validate password (Save temporarely if needed)
        /// If not found, Ask the End User => one pop 
        /// </summary>
        /// <param name="credentialsConnection"></param>
        /// <returns></returns>
        private static LastPassManagement.Vault LoginYubikey(CredentialsConnection credentialsConnection)
        {
            Adebug(string.Format("{0} - LoginYubikey", m_debugTag), "InitVault");
            if (HasVaultPassword(credentialsConnection.LastPassAccountName))
            {
                Adebug(string.Format("{0} - LoginYubikey Found cached password", m_debugTag), "InitVault");
                // On null, the Yubikey flow has already shown its error, and the code falls
                // through to the prompt or saved-password steps below.
                m_vault = LoginYubikey(credentialsConnection.LastPassAccountName, m_password[credentialsConnection.LastPassAccountName].SecureStringToString());
                if (m_vault != null)
                    return m_vault;
            }

            if (credentialsConnection.LastPassAlwaysPromptForPassword || string.IsNullOrEmpty(credentialsConnection.LastPassPassword))
            {
                Adebug(string.Format("{0} - LoginYubikey - Ask password from user", m_debugTag), "InitVault");
                var result = UIService.ShowLastPassLogin(credentialsConnection.LastPassAccountName);

                if (!result.Canceled)
                {
                    try
                    {
                        // The passphrase is written back to the connection before the Yubikey flow
                        // runs.
                        credentialsConnection.LastPassPassword = result.Passphrase;
                        m_vault = LoginYubikey(credentialsConnection.LastPassAccountName, result.Passphrase);
                        if (m_vault != null)
                        {
                            AddVaultPassword(credentialsConnection.LastPassAccountName, result.Passphrase.ToSecureString()); //we've logged in fine
                            return m_vault;
                        }
                    }
                    catch (LoginException ex)
                    {
                        LogService.LogSilentError(ex);
                        LogService.LogSilentError(ex.Reason.ToString());
                        var reason = ConvertFaillureReasonToResourceText(ex.Reason);
                        UIService.ShowErrorMessage(reason, true);
                        return null;
                    }
                }
                // Reached after a cancel, and also when the prompted login returns null.
                Adebug(string.Format("{0} - LoginYubikey - Ask password from user was cancelled", m_debugTag), "InitVault");
                return null;


            }
            Adebug(string.Format("{0} - LoginYubikey - Using saved password", m_debugTag), "InitVault");
            // The saved password goes straight to the Yubikey flow and is not cached.
            return LoginYubikey(credentialsConnection.LastPassAccountName, credentialsConnection.LastPassPassword);
        }

        private static Vault LoginYubikeyAttempt(string username, string password, TwoFactorAuthenticatorOptions options, ref Session session)
        {
            Adebug(string.Format("{0} - LoginYubikeyAttempt", m_debugTag), string.Empty);
            // The portal ID is sent with every attempt, and the ref session is filled so that
            // LoginYubikey can log it out.
            m_vault = Vault.Create(username, password, GetMobilePortalUUID(), options, ref session);
            return m_vault;
        }

        #endregion
    }
}
