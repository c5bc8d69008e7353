/*
 * Declares the server data source: its stored settings, the web API client it talks through, and
 * the properties and checks the rest of the class builds on. ServerInfo fetches the server's
 * capabilities on first use and caches them, and the proxy, cache-reset and two-factor flags read
 * from it. The two-factor methods take the LoginInfo produced by a login and build TwoFactorInfo
 * from it. They then accept the login, prompt for a code up to three times, or run a device-based
 * flow. HasSecurityChanged and HasSessionChanged compare the server's cache IDs and versions with
 * the local ones, and pass version bytes from the first to the second.
 */
using System;
using System.Linq;
using System.Security;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using SecurityManager = Daldevel.RemoteDesktopManager.Managers.SecurityManager;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	[Serializable]
	public partial class RDMSConnectionDataSource : BaseConnectionDataSource, IRDMSConnectionDataSource
    {
        /// <summary>
        /// Prefix of ignored-message IDs for license expiration warnings. GetIgnoredSystemMessage
        /// also removes entries by this prefix plus the data source ID.
        /// </summary>
        private const string PopupLicenseExpirationKey = "PopupLicenseExpiration";

	    public static string DefaultServerName
	    {
	        get { return "https://localhost"; }
	    }

	    /// <summary>
	    /// The only client this data source uses for its whole lifetime. Client exposes it as
	    /// IRDMSClient, and its UserCanceled flag backs UserCancelled.
	    /// </summary>
	    private readonly RDMSWebApiClient clientWebApi = new RDMSWebApiClient();
        
        public IRDMSClient Client
		{
			get { return clientWebApi; }
		}

		public string Server { get; set; }

		public PopupLicenseExpirationType PopupLicenseExpiration { get; set; }

		/// <summary>
		/// Returns null when the connection test fails, showing the reason if there is one, or when
		/// the user cancels. Repositories are listed with the default one first, then by name.
		/// </summary>
		public RepositoryEntity SelectRepository()
		{
			string message;

			if (!TestConnection(out message))
			{
				if (!string.IsNullOrEmpty(message))
				{
					UIService.ShowValidationMessage(MsgResources.UnableToConnectToTheDatabaseCrLfCrLf + message);
                }

				return null;
			}

            RepositoryEntity[] repos = Security.GetRepositories(true);

            if (ArrayUtils.IsNullOrEmpty(repos))
            {
                repos = new RepositoryEntity[0];
            }
            else
            {
                // OrderByDescending on a bool puts true first, so the repository whose ID is
                // Guid.Empty leads. For example, [B, default, A] becomes [default, A, B].
                repos = repos.OrderByDescending(p => p.ID == Guid.Empty).ThenBy(p => p.Name).ToArray();
            }

            var result = UIService.ShowSelectRepository(repos);

			if (result.Canceled)
			{
				return null;
			}

			return result.Repository;
		}

        /// <summary>
        /// Turns on TestLoginMode and touches the proxy, then reports whether a session is open. A
        /// login exception gives the generic failure message; any other exception returns its own
        /// message.
        /// </summary>
        public bool TestConnection(out string message)
        {
            try
            {
                TestLoginMode = true;
                Client.TouchProxy();

                if (LoggedOn)
                {
                    message = MsgResources.ConnectionSuccessful;
                    return true;
                }

                message = MsgResources.ConnectionFailed;
                return false;
            }
            catch (RDMSLoginException)
            {
                message = MsgResources.ConnectionFailed;
                return false;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        #region 2FA

	    /// <summary>
	    /// Decides whether a login that needs two-factor setup may go on. It returns Successful
	    /// when TwoFactorInfo is configured with a type other than NA, or when there is no server
	    /// info, because &amp;&amp; binds tighter than ||. Email or SMS setup requirements are
	    /// returned unchanged. Required or must-configure results show an error and give
	    /// Undetermined. Otherwise the answer is Successful only when the server makes two-factor
	    /// optional.
	    /// </summary>
	    private ServerLoginResult CheckDataSource2FA()
	    {
            if (TwoFactorInfo.IsConfigured && TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.NA || ServerInfo == null)
            {
                return ServerLoginResult.Successful;
            }

            if (LoginInfo.Result == ServerLoginResult.TwoFactorMustConfigureEmail || LoginInfo.Result == ServerLoginResult.TwoFactorMustConfigureSms)
            {
                return LoginInfo.Result;
            }

            var resut = false;
            TwoFactorAuthenticationType authenticationType;

            if (LoginInfo.Result == ServerLoginResult.TwoFactorMustConfigure)
            {
                authenticationType = TwoFactorInfo.AuthenticationType;
            }
            else
            {
                authenticationType = ServerInfo.TwoFactorDefault;
            }

            if (LoginInfo.Result == ServerLoginResult.TwoFactorRequired || LoginInfo.Result == ServerLoginResult.TwoFactorMustConfigure)
            {
                UIService.ShowErrorMessage(MsgResources.YouMustConfigureTwoFactorAuthenticationAccountBeforeYouCanAccessItFromThisApp, true);
                return ServerLoginResult.Undetermined;
            }

            if (IsTwoFactorServerOptional)
            {
                resut = true;
            }

            if (resut)
            {
                return ServerLoginResult.Successful;
            }

            return ServerLoginResult.Undetermined;
        }

        /// <summary>
        /// Both server flags are false without server info and otherwise follow the server's
        /// TwoFactorUsageType.
        /// </summary>
        public bool IsTwoFactorServerRequired
        {
            get
            {
                if (ServerInfo == null) { return false; }

                return ServerInfo.TwoFactorUsageType == TwoFactorUsageType.Required;
            }
        }

		public bool IsTwoFactorServerOptional
		{
			get
			{
				if (ServerInfo == null) { return false; }

				return ServerInfo.TwoFactorUsageType == TwoFactorUsageType.Optional;
			}
		}

        public TwoFactorInfo TwoFactorServerInfo { get; set; }

        private bool UseAlternate2FA
        {
            get
            {
                if (ServerInfo == null)
                {
                    return false;
                }

                return !ArrayUtils.IsNullOrEmpty(ServerInfo.AvailableAlternateTwoFactorTypes);
            }
        }

        /// <summary>
        /// NA means no and Required means yes. For other usage types the answer depends on the
        /// local TwoFactorInfo being pre-configured or configured, and a null TwoFactorInfo means
        /// no.
        /// </summary>
        private bool IsTwoFactorRequired()
        {
            if (TwoFactorUsageType == TwoFactorUsageType.NA)
            {
                return false;
            }

            if (TwoFactorUsageType == TwoFactorUsageType.Required)
            {
                return true;
            }

            if (TwoFactorInfo == null)
            {
                return false;
            }

            if (TwoFactorInfo.IsPreConfigured)
            {
                return true;
            }

            return TwoFactorInfo.IsConfigured;
        }

        /// <summary>
        /// Runs after PromptLogin, and only when the server uses two-factor. A Successful result
        /// only rebuilds TwoFactorInfo when the server reports a different type. Otherwise
        /// TwoFactorInfo is rebuilt from LoginInfo and CheckDataSource2FA decides; an email or SMS
        /// setup requirement, or an Undetermined answer, sets the result and cancels the client.
        /// </summary>
        private void CheckLogin2FA(string cachedUsername, string hash, bool checkCached)
        {
            if (Client.UserCanceled)
            {
                return;
            }

            if (!IsTwoFactorServerRequired && !IsTwoFactorServerOptional)
            {
                return;
            }

            if (LoginInfo.Result == ServerLoginResult.Successful)
            {
                if (TwoFactorInfo != null && TwoFactorInfo.AuthenticationType != LoginInfo.TwoFactorEntity.TwoFactorAuthenticationType)
                {
                    TwoFactorInfo = CreateFromLoginInfo(LoginInfo);
                }

                return;
            }

			TwoFactorInfo = CreateFromLoginInfo(LoginInfo);

		    ServerLoginResult checkResult = CheckDataSource2FA();

			switch (checkResult)
            {
				case ServerLoginResult.TwoFactorMustConfigureEmail:
					Client.UserCanceled = true;
					LoginInfo.Result = ServerLoginResult.TwoFactorMustConfigureEmail;
                    // UserCanceled is set just before this call, so ValidateSaveLogin returns at
                    // its cancel check. The cancel flag is what makes the remaining steps of Login
                    // return early.
                    ValidateSaveLogin(cachedUsername, hash, checkCached, false, false);
					return;
				case ServerLoginResult.TwoFactorMustConfigureSms:
					Client.UserCanceled = true;
					LoginInfo.Result = ServerLoginResult.TwoFactorMustConfigureSms;
                    ValidateSaveLogin(cachedUsername, hash, checkCached, false, false);
					return;
				default:
	                if (checkResult != ServerLoginResult.Undetermined)
	                {
		                return;
	                }

	                Client.UserCanceled = true;
	                LoginInfo.Result = ServerLoginResult.Undetermined;
	                ValidateSaveLogin(cachedUsername, hash, checkCached, false, false);
                    return;
            }
        }

        /// <summary>
        /// Asks for a two-factor code when the server or the local TwoFactorInfo requires it and
        /// the login is not already Successful. The Duo type goes through InitializeAndPerformDuo,
        /// and AzureMultifactorAuthentication returns without a prompt. All other types use the
        /// code dialog.
        /// </summary>
        private void CheckTwoFactorLogin(string hash, ref string userName)
        {
            if (Client.UserCanceled)
            {
                return;
            }

            if (!IsTwoFactorServerRequired && !IsTwoFactorRequired())
            {
                return;
            }

            if (LoginInfo.Result == ServerLoginResult.Successful)
            {
                return;
            }

			if (TwoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.Duo)
			{
				if (!InitializeAndPerformDuo(userName, hash, TwoFactorInfo))
				{
					UIService.ShowValidationMessage(MsgResources.YouMustSelectAValid2FADevice);
				}

				return;
			}

			if (TwoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.AzureMultifactorAuthentication)
			{
				return;
			}

		    if (Client.UserCanceled)
            {
                return;
            }

            // The user gets three codes. Each wrong code shows an error and lowers the counter,
            // and the fourth pass throws UserCancelConnectionException. For example, three wrong
            // codes take the counter 3→2→1→0, and the next pass throws.
            int loginMaxAttempts = 3;

            IRDMS2FLoginResult loginResult;
            do
            {
                if (loginMaxAttempts == 0)
                {
                    throw new UserCancelConnectionException();
                }

                loginResult = null;

                // The last argument is true only on the first attempt.
                loginResult = UIService.ShowRDMSTwoFactorLogin(TwoFactorInfo, true, IsTwoFactorRequired(), loginMaxAttempts == 3);

                if (loginResult == null)
                {
                    break;
                }

                if (loginResult.Canceled)
                {
                    break;
                }

                // The entered code is stored both in TwoFactorServerInfo.Key and in
                // TwoFactorInfo.ValidationCode.
                TwoFactorServerInfo.Key = loginResult.ValidationCode;
                TwoFactorInfo.ValidationCode = loginResult.ValidationCode;

                // Each code is checked with a full server login that carries the code and the
                // serialized TwoFactorInfo.
                LoginInfo = Login(userName, hash, loginResult.ValidationCode, TwoFactorInfo);

                if (LoginInfo.Result == ServerLoginResult.Successful)
                {
                    return;
                }

                ShowWrong2FAMessage();
                loginMaxAttempts--;
            }
            while (true);

            // The loop ends this way only when the dialog was cancelled or returned nothing. The
            // result is offline mode if the user chose it, and a cancel otherwise.
            if (loginResult != null && loginResult.GoOffline)
            {
                throw new GoOfflineException();
            }

            throw new UserCancelConnectionException();
        }

        /// <summary>
        /// Returns false only when the login has no devices or the user cancels device selection. A
        /// cancelled dialog or a login that returns null still returns true, with the client marked
        /// cancelled. A single device is used directly; with several, the user picks one.
        /// </summary>
        private bool InitializeAndPerformDuo(string userName, string hash, TwoFactorInfo twoFactorInfo)
        {
            if (LoginInfo.TwoFactorEntity == null || ArrayUtils.IsNullOrEmpty<DuoDevice>(LoginInfo.TwoFactorEntity.DuoDevices))
            {
                return false;
            }

            DuoDevice device;
            DuoDevice[] devices = LoginInfo.TwoFactorEntity.DuoDevices.ToArray();

            if (!devices.Any())
            {
                return false;
            }

            if (devices.Count() == 1)
            {
                device = devices[0];
            }
            else
            {
                DuoDevice selectedDevice = UIService.SelectDuoDevice(devices);

                if (selectedDevice == null)
                {
                    Client.UserCanceled = true;
                    return false;
                }

                device = selectedDevice;
            }

            // The integration settings come from the server and are passed to DuoManager before
            // the dialog opens. The dialog then calls back into DuoLogin.
            DuoSettingsEntity duoSettings = Client.GetDuoSettings();
            DuoManager.SetSettings(duoSettings.IntegrationKey, duoSettings.SecretKey, duoSettings.ApiHostname);

            IDuoAuthenticationResult duoResult = UIService.ShowDuoAuthenticationLogin(device, TwoFactorUsageMode.ConfigurationOnly, userName, DuoLogin);

            if (!duoResult.Canceled)
            {
                RDMSLoginInfo loginInfo;

                // A passcode entered in the dialog is checked with a new login; otherwise the
                // login result the dialog produced is used.
                if (!string.IsNullOrEmpty(duoResult.Passcode))
                {
                    loginInfo = Login(userName, hash, duoResult.Passcode, null);
                }
                else
                {
                    loginInfo = duoResult.LoginInfo;
                }

                if (loginInfo == null)
                {
                    Client.UserCanceled = true;
                    return true;
                }

                LoginInfo = loginInfo;
            }
            else
            {
                Client.UserCanceled = true;
            }

            return true;
        }

        /// <summary>
        /// Called back by the authentication dialog. It records the chosen capability, device and
        /// passcode in TwoFactorInfo, then logs in with the expanded UserName and the stored
        /// Password. If either is empty, LoggedUserName or the cached secret is used instead.
        /// </summary>
        private RDMSLoginInfo DuoLogin(DuoCapability capability, string deviceID, string passcode)
        {
            TwoFactorInfo.DuoSelectedCapability = capability;
            TwoFactorInfo.DuoSelectedDeviceID = deviceID;
            TwoFactorInfo.ValidationCode = passcode;

            string userName = string.IsNullOrEmpty(VariableManager.ExpandVariables(UserName)) ? LoggedUserName : VariableManager.ExpandVariables(UserName);
            string password = string.IsNullOrEmpty(Password) ? StringUtils.FromSecureString(cachePassword) : Password;

            return Login(userName, password, passcode, TwoFactorInfo);
        }

        /// <summary>
        /// Any type other than Email sends the code by SMS.
        /// </summary>
        public void SendValidationCode()
        {
            if (TwoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.Email)
            {
                var result = this.Client.SendValidationCodeEmail();
            }
            else
            {
                this.Client.SendValidationCodeSms();
            }
        }

        /// <summary>
        /// IsTwoFactorChecked is set here only when TwoFactorHelper accepts TwoFactorInfo and is
        /// not cleared here, so a true value from an earlier call stays true.
        /// </summary>
        public override bool UnlockTwoFactor()
        {
            if (TwoFactorHelper.IsTwoFactorValid(TwoFactorInfo))
            {
                IsTwoFactorChecked = true;
            }

            return IsTwoFactorChecked;
        }

        /// <summary>
        /// Builds local two-factor state from a login result; the result's TwoFactorEntity must be
        /// present. IsPreConfigured is true for TwoFactorMustConfigure, and IsConfigured for
        /// TwoFactorNotConfigured, TwoFactorOptional and Successful. Email and SMS use the address
        /// or phone as the account name, and those two and the authenticator type copy the server's
        /// secret key.
        /// </summary>
        private TwoFactorInfo CreateFromLoginInfo(RDMSLoginInfo loginInfo)
        {
            if (loginInfo == null)
            {
                return null;
            }

            var result = new TwoFactorInfo();
            result.AuthenticationType = loginInfo.TwoFactorEntity.TwoFactorAuthenticationType;
            result.IsPreConfigured = loginInfo.Result == ServerLoginResult.TwoFactorMustConfigure;
            result.IsConfigured = loginInfo.Result == ServerLoginResult.TwoFactorNotConfigured
                || loginInfo.Result == ServerLoginResult.TwoFactorOptional
                || loginInfo.Result == ServerLoginResult.Successful;

            switch (result.AuthenticationType)
            {
                case TwoFactorAuthenticationType.GoogleAuthenticator:
                    result.AccountName = GetCurrentLoginName();
                    result.Key = loginInfo.TwoFactorEntity.SecretKey;
                    break;
                case TwoFactorAuthenticationType.Email:
                    result.AccountName = loginInfo.TwoFactorEntity.Email;
                    result.Key = loginInfo.TwoFactorEntity.SecretKey;
                    break;
                case TwoFactorAuthenticationType.Sms:
                    result.AccountName = loginInfo.TwoFactorEntity.Phone;
                    result.Key = loginInfo.TwoFactorEntity.SecretKey;
                    break;
                default:
                    result.AccountName = GetCurrentLoginName();
                    break;
            }

            return result;
        }

        /// <summary>
        /// When the server supports saving two-factor settings for the current user, the two-factor
        /// entity's user name is used. Otherwise the user's security name is returned, or null when
        /// the user or its security data is missing.
        /// </summary>
        private string GetCurrentLoginName()
        {
            if (this.LoginInfo == null)
            {
                return null;
            }

            if (ServerInfo != null && ServerInfo.SupportsCurrentUser2FASave)
            {
                return this.LoginInfo.TwoFactorEntity.UserName;
            }

            if (this.LoginInfo.User == null || this.LoginInfo.User.UserSecurity == null)
            {
                return null;
            }

            return this.LoginInfo.User.UserSecurity.Name;
        }

        /// <summary>
        /// Sends setup to the handler for the given type; types without a handler return false.
        /// </summary>
        private bool HandleTwoFactorConfigure(TwoFactorAuthenticationType authenticationType, RDMSLoginInfo info)
        {
            switch (authenticationType)
            {
                case TwoFactorAuthenticationType.GoogleAuthenticator:
                    return HandleGoogleAuthentificatorConfigure();
                case TwoFactorAuthenticationType.Yubikey:
                    return HandleYubikeyConfigure(info);
                case TwoFactorAuthenticationType.Email:
                    return HandleEmailConfigure();
                case TwoFactorAuthenticationType.SafeNet:
                    return HandleSafeNetConfigure(info);
                case TwoFactorAuthenticationType.AzureMultifactorAuthentication:
                    return HandleAzureConfigure();
                case TwoFactorAuthenticationType.Radius:
                    return HandleRadiusConfigure(info);
                case TwoFactorAuthenticationType.WebAuthn:
                    return HandleWebAuthnConfigure();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Lets the user configure the authenticator app, logs in with the new info, marks the
        /// session open and saves the info. A failed save shows a message and logs off.
        /// </summary>
        private bool HandleGoogleAuthentificatorConfigure()
        {
            var info = new TwoFactorInfo();

            if (!UIService.ConfigureGoogleAuthenticatorPreconfigured(info, GetCurrentLoginName()))
            {
                Client.UserCanceled = true;
                return false;
            }

            var result = Login(UserName, GetCurrentPassword(), string.Empty, info);
            IsLogged = true;

            if (Client.SaveTwoFactorInfo(info).Result == SaveResult.Successed)
            {
                UIService.ShowMessage(MsgResources.TwoFactorConfigurationSuccessed);
                return true;
            }

            UIService.ShowMessage(MsgResources.UnableToSaveTwoFactor);
            Logoff();
            return false;
        }

        /// <summary>
        /// Uses the user's key as the account name and switches LoginInfo to TwoFactorNotConfigured
        /// before logging in with the new info. It then saves the info, and a failed save logs off.
        /// </summary>
        private bool HandleYubikeyConfigure(RDMSLoginInfo info)
        {
            var twoFactorInfo = new TwoFactorInfo();
            twoFactorInfo.AccountName = info.User.Key.ToString();
            twoFactorInfo.IsConfigured = true;
            twoFactorInfo.AuthenticationType = TwoFactorAuthenticationType.Yubikey;

            if (!UIService.ConfigureYubikeyPreconfigured(twoFactorInfo))
            {
                Client.UserCanceled = true;
                return false;
            }

            LoginInfo = info;
            LoginInfo.Result = ServerLoginResult.TwoFactorNotConfigured;

			Login(LoggedUserName, GetCurrentPassword(), string.Empty, twoFactorInfo);
            IsLogged = true;

            if (Client.SaveTwoFactorInfo(twoFactorInfo).Result == SaveResult.Successed)
            {
                UIService.ShowMessage(MsgResources.TwoFactorConfigurationSuccessed);
                return true;
            }

            UIService.ShowMessage(MsgResources.UnableToSaveTwoFactor);
            Logoff();
            return false;
        }

        /// <summary>
        /// Generates a fresh secret and derives the expected code from it using the server's email
        /// interval. It sends that code and lets the user confirm it. After a successful save it
        /// logs in with the code, and the session opens only if that login succeeds.
        /// </summary>
        private bool HandleEmailConfigure()
        {
            var info = new TwoFactorInfo
            {
                AccountName = LoginInfo.TwoFactorEntity.Email,
                Key = GoogleAuthenticatorManager.GenerateSecret(),
                AuthenticationType = TwoFactorAuthenticationType.Email
            };

	        info.ValidationCode = GoogleAuthenticatorManager.GetPassword(info.Key, Client.GetTwoFactorEmailInterval());

            var emailResult = Client.SendValidationCodeEmail(string.Empty, info.Key);

		    if (!UIService.ConfigureEmailAuthenticatorPreconfigured(info, LoginInfo.TwoFactorEntity.Email, SecurityManager.DefaultManager, Guid.Empty))
            {
                Client.UserCanceled = true;
                return false;
            }

            if (Client.SaveTwoFactorInfo(info).Result == SaveResult.Successed)
            {
                LoginInfo = Login(LoggedUserName, GetCurrentPassword(), info.ValidationCode, null);
                IsLogged = LoginInfo.Result == ServerLoginResult.Successful;
                return true;
            }

            UIService.ShowMessage(MsgResources.UnableToSaveTwoFactor);
            Logoff();
            return true;
        }

        private bool HandleSmsConfigure()
        {
            var info = new TwoFactorInfo
            {
                AccountName = LoginInfo.TwoFactorEntity.Phone,
                Key = GoogleAuthenticatorManager.GenerateSecret(),
                AuthenticationType = TwoFactorAuthenticationType.Sms
            };

			info.ValidationCode = GoogleAuthenticatorManager.GetPassword(info.Key, Client.GetTwoFactorEmailInterval());
            SmsTwoFactorDescriptor.TwoFactorUserinfo = info;

            if (!UIService.ConfigureSmsPreconfigured(info, twoFactorServerType.Is2FATwilioActivated))
            {
                Client.UserCanceled = true;
                return false;
            }

            info.IsConfigured = true;

            if (Client.SaveTwoFactorInfo(info).Result == SaveResult.Successed)
            {
                LoginInfo = Login(LoggedUserName, GetCurrentPassword(), string.Empty, info);
                IsLogged = true;
                return true;
            }

            UIService.ShowMessage(MsgResources.UnableToSaveTwoFactor);
            Logoff();
            return false;
        }

		/// <summary>
		/// Saves the configured info first, then logs in with it. The session opens only on a
		/// Successful result.
		/// </summary>
		private bool HandleAzureConfigure()
	    {
		    var info = new TwoFactorInfo()
		    {
			    AccountName = GetCurrentLoginName(),
				AuthenticationType = TwoFactorAuthenticationType.AzureMultifactorAuthentication,
				IsConfigured = true
		    };

		    if (!UIService.ConfigureAzureMFAPreconfigured(info))
		    {
		        Client.UserCanceled = true;
		        return false;
		    }

			if (Client.SaveTwoFactorInfo(info).Result == SaveResult.Successed)
			{
				LoginInfo = Login(LoggedUserName, GetCurrentPassword(), string.Empty, info);
				IsLogged = LoginInfo.Result == ServerLoginResult.Successful;
				return true;
			}

			UIService.ShowMessage(MsgResources.UnableToSaveTwoFactor);
			Logoff();
			return false;
		}

		/// <summary>
		/// Saves a configured entry for LoggedUserName without any dialog or new login.
		/// </summary>
		private bool HandleWebAuthnConfigure()
	    {
		    var info = new TwoFactorInfo()
		    {
			    AccountName = LoggedUserName,
				IsConfigured = true,
				AuthenticationType = TwoFactorAuthenticationType.WebAuthn
		    };

			if (Client.SaveTwoFactorInfo(info).Result == SaveResult.Successed)
			{
				UIService.ShowMessage(MsgResources.TwoFactorConfigurationSuccessed);
				return true;
			}

			UIService.ShowMessage(MsgResources.UnableToSaveTwoFactor);
			Logoff();
			return false;
		}

	    private bool HandleDuoConfigure()
        {
			TwoFactorInfo twoFactorInfo = new TwoFactorInfo()
			{
				AccountName = GetCurrentLoginName(),
				AuthenticationType = TwoFactorAuthenticationType.Duo,
				IsConfigured = true
			};

			if (!UIService.ConfigureDuoPreconfigured(twoFactorInfo, this, TwoFactorUsageMode.ConfigurationOnly, SecurityManager.DefaultManager))
			{
				Client.UserCanceled = true;
				return false;
			}

            if (Client.SaveTwoFactorInfo(twoFactorInfo).Result == SaveResult.Successed)
            {
				UIService.ShowMessage(MsgResources.TwoFactorConfigurationSuccessed);
				return true;
            }

            UIService.ShowMessage(MsgResources.UnableToSaveTwoFactor);
			Logoff();
            return false;
        }

        private bool HandleSafeNetConfigure(RDMSLoginInfo info)
        {
            return false;
        }

        private bool HandleRadiusConfigure(RDMSLoginInfo info)
        {
            return false;
        }

        private bool HandleAuthAnvilConfigure(RDMSLoginInfo info)
        {
            return false;
        }

        #endregion

        #region Implement Overrides

        public override bool AllowDataSourceSettingsHistory
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true when there is no loaded cache to compare against, or when the server gives
        /// no answer. A missing ConnectionCacheID is first taken from the offline engine. The
        /// server's version bytes are kept for HasSessionChanged. Under intelligent caching the
        /// intelligent cache ID is compared, otherwise the plain one.
        /// </summary>
        public override bool HasSecurityChanged()
        {
            if (string.IsNullOrEmpty(ConnectionCacheID))
            {
                //The connection data source cannot be ready if it has not been loaded.
                if (OfflineEngine == null)
                {
                    return true;
                }

                if (OfflineEngine.CacheID == Guid.Empty)
                {
                    return true;
                }

                // The offline engine's cache ID and version are adopted as the local values to
                // compare.
                ConnectionCacheID = OfflineEngine.CacheID.ToString();
                ConnectionCacheVersion = OfflineEngine.Version;
            }

            var dataSourceID = this.DataSourceInfo == null ? Guid.Empty : this.DataSourceInfo.ID;
            var values = this.Client.GetConnectionCacheIDAndVersion(dataSourceID);

            if (values == null)
            {
                return true;
            }
            else
            {
                lastCurrentMaxVersion = values.Version;
            }

            if (SessionCachingType == SessionCachingType.Intelligent)
            {
                return ConnectionCacheID != values.IntelligentCacheID;
            }

            return ConnectionCacheID != values.ConnectionCacheID;
        }

        /// <summary>
        /// With caching on, it uses the version bytes left by HasSecurityChanged once, or asks the
        /// server when none are left, and reports a change when VersionEqual rejects them. For
        /// example, HasSecurityChanged followed by HasSessionChanged makes one version request, and
        /// a second HasSessionChanged makes another.
        /// </summary>
        public override bool HasSessionChanged()
        {
            if (CachingEnabled)
            {
                byte[] newVersion = lastCurrentMaxVersion;
                lastCurrentMaxVersion = null; //reset the variable so that the maxversion will be retrieve over only once.

                if (newVersion == null)
                {
                    var id = DataSourceInfo == null ? Guid.Empty : DataSourceInfo.ID;

                    newVersion = this.Client.GetMaxSessionVersion(id);
                }

                return !VersionEqual(newVersion);
            }

            return base.HasSessionChanged();
        }

        public RDMSAttachmentSubDataSource RDMSAttachment{get { return (RDMSAttachmentSubDataSource)this.Attachment; } }
        public RDMSLogSubDataSource RDMSLog { get { return (RDMSLogSubDataSource)this.Log; } }
        public RDMSSecuritySubDataSource RDMSSecurity { get { return (RDMSSecuritySubDataSource)this.Security; } }

        /// <summary>
        /// Only SafePassword is written by XmlSerializer. This property encrypts on set and
        /// decrypts on get, using the key from GetEncryptionKey. A null or empty value becomes an
        /// empty SafePassword, and an empty SafePassword reads back as an empty string.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }

                return BusinessManager.EncryptionService.DecryptBasic(SafePassword, GetEncryptionKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                }
                else
                {
                    SafePassword = BusinessManager.EncryptionService.EncryptBasic(value, GetEncryptionKey());
                } 
            }
        }

        public string SafePassword { get; set; }

        public bool PromptForUserName { get; set; }

        /// <summary>
        /// The same flag as AlwaysAskForPassword under another name.
        /// </summary>
        public bool PromptForPassword
        {
            get { return AlwaysAskForPassword; }
            set { AlwaysAskForPassword = value; }
        }

	    public bool TestLoginMode { get; set; }

	    /// <summary>
	    /// Set by the login code, cleared by Logoff and excluded from serialization.
	    /// </summary>
	    [XmlIgnore]
	    public RDMSLoginInfo LoginInfo { get; private set; }

        [XmlIgnore]
        public string LoggedUserName { get; private set; }

        [XmlIgnore]
        public bool LoggedOn
        {
            get { return IsLogged; }
        }

	    /// <summary>
	    /// Uses the server info from the current LoginInfo when there is one, and otherwise asks
	    /// the server at Server. Only an answer that did not fail is cached. A failed answer is
	    /// returned uncached, and no answer gives a new object with Failed set, so the next read
	    /// tries again.
	    /// </summary>
	    public WebServerInfo ServerInfo
        {
            get
            {
                if (cachedServerInfo == null)
                {
	                if (LoginInfo != null && LoginInfo.ServerInfo != null)
	                {
		                cachedServerInfo = LoginInfo.ServerInfo;
	                }
	                else
	                {
		                var client = new RDMSClient(Server);
		                var info = client.GetServerInfo();

		                if (info == null)
		                {
			                return new WebServerInfo(){Failed = true};
		                }

		                if (info.Failed)
		                {
			                return info;
		                }

		                cachedServerInfo = info;
	                }
                }

                return cachedServerInfo;
            }
        }

        public bool IsProxyEnabled
        {
            get
            {
                if (ServerInfo == null)
                {
                    return false;
                }
                return ServerInfo.ProxyEnabled;
            }
        }  
        
        /// <summary>
        /// Any error while reading the server info counts as NA.
        /// </summary>
        public TwoFactorUsageType TwoFactorUsageType
        {
            get
            {
                try
                {
                    if (ServerInfo != null)
                    {
                        return ServerInfo.TwoFactorUsageType;
                    }
                }
                catch { }
                
                return TwoFactorUsageType.NA;
            }
        }

        public string UserName { get; set; }
		public bool UseWindowsAuthentication { get; set; }

        /// <summary>
        /// Null until a login sets LoginInfo. Until then, IsSupportedSinceVersion returns false and
        /// CreateServerVersionWarning warns.
        /// </summary>
        public string ServerVersion
        {
            get
            {
                if (LoginInfo == null)
                {
					return null;
                }
                else
                {
                    return LoginInfo.ServerVersion;
                }
            }
        }

        public bool IsTwilioConfigured
        {
            get
            {
                if (ServerInfo == null)
                {
                    return false;
                }
                return ServerInfo.Is2FATwilioActivated;
            }
        }

        #region Properties Override

        /// <summary>
        /// Shows prompt labels instead of values. The user name appears unexpanded, and the
        /// password only as whether one is stored, never as the password itself.
        /// </summary>
        public override string Description
        {
            get
            {
                string mUserText;

                if (PromptForUserName)
                {
                    mUserText = UIResources.lblPromptForUserName;
                }
                else
                {
                    mUserText = GetNormalizedUserName(false);
                }

                string mPassText = string.Empty;

                if (PromptForPassword)
                {
                    mPassText = UIResources.lblPromptForPassword;
                }
                else if (!string.IsNullOrEmpty(Password))
                {
                    mPassText = MsgResources.PasswordFilledIn;
                }

                return string.Format(MsgResources.TeamConnectionDataSourceDescriptionFormat, base.Description, mUserText, mPassText);
            }
        }

        public override Core.Graphics.IImage ImageLarge
        {
            get { return Core.Graphics.Image.ImageNamed(Properties.Resources.DataSourceRDMSLarge); }
        }

        public override Core.Graphics.IImage DashboardImageLarge
        {
            get { return Core.Graphics.Image.ImageNamed(Properties.Resources.DashboardRDMSLarge); }
        }

        public override Core.Graphics.IImage ImageSmall
        {
            get { return Core.Graphics.Image.ImageNamed(Properties.Resources.DataSourceRDMSSmall); }
        }

        public override DataSourceType DataSourceType
        {
            get { return DataSourceType.RDMS; }
        }

        public override DataSourceCategory DataSourceCategory
        {
            get { return DataSourceCategory.Advanced; }
        }

        public override DataSourceCategoryDetail DataSourceCategoryDetail
        {
            get { return DataSourceCategoryDetail.Server; }
        }

        public override DataSourceUsage DataSourceUsage
        {
            get { return DataSourceUsage.Team; }
        }

        [XmlIgnore]
        public override int DatabaseVersion
        {
            // Always 1; the setter ignores any value.
            get { return 1; }
            set { }
        }

        /// <summary>
        /// False when there is no data source info or no expiration date; otherwise the expiration
        /// is compared with the current local time.
        /// </summary>
        public override bool IsExpired
        {
            get
            {
                if (DataSourceInfo == null)
                {
                    return false;
                }
                if (DataSourceInfo.LicenseExpiration == null)
                {
                    return false;
                }
                return DataSourceInfo.LicenseExpiration < DateTime.Now;
            }
        }

        public RDMODataSourceInfo DataSourceInfo { get; set; }

        /// <summary>
        /// Reading or setting this reads or sets the keep-alive timer's Enabled flag, so opening a
        /// session starts the timer.
        /// </summary>
        [XmlIgnore]
        public override bool IsLogged
        {
            get { return timerKeepAlive.Enabled; }
            set { timerKeepAlive.Enabled = value; }
        }

        /// <summary>
        /// Stored on the client, so a cancel set through either name is seen through both.
        /// </summary>
        [XmlIgnore]
        public override bool UserCancelled
        {
            get { return Client.UserCanceled;}
            set { Client.UserCanceled = value; }
        }

		public override string TypeName
		{
			get
			{
				return "RDMS";
            }
		}

        public override bool AllowLock
        {
            get { return !DisableLock; }
        }

        /// <summary>
        /// Needs both the base caching setting and permission from OfflineManager for cache mode.
        /// </summary>
        public override bool CachingEnabled
        {
            get { return base.CachingEnabled && OfflineManager.AllowOffline(this, OfflineMode.Cache); }
        }

        public override bool IsServerBackupSupported
        {
            get { return IsSupportedSinceVersion(RDMSVersion.Version43); }
        }

        public override bool IsUpgradeRequired
        {
            get { return false; }
        }

        /// <summary>
        /// This version-gated feature flag, and the ones like it, are false until a server version
        /// is known.
        /// </summary>
        public override bool SupportTimeBasedAccess
		{
			get
			{
                return IsSupportedSinceVersion(RDMSVersion.Version51);
			}
		}

		public override bool SupportRoamingSettings
		{
			get
			{
                return IsSupportedSinceVersion(RDMSVersion.Version51);
			}
		}

	    public override bool SupportPingOnline
	    {
		    get
		    {
			    return PingOnlineMethod != PingOnlineMethod.None;
		    }
	    }

        public override bool SupportDataSourceInfoHtml
        {
            get { return true; }
        }

        public override bool SupportDynamicRootCreation
        {
            get { return false; }
        }

        public override bool SupportIntelligentCaching
        {
            get { return true; }
        }

        public override bool SupportLogOff
        {
            get { return true; }
        }

        public override bool SupportOfflineMode
        {
            get { return true; }
        }

        [XmlIgnore]
        public override bool SupportRemoteCommandsThroughDataSource
        {
            // Remote commands go through the data source only when the server's proxy is enabled.
            get { return IsProxyEnabled; }
        }

        public override bool SupportServerCacheReset
        {
            get
            {
                if (ServerInfo != null)
                {
                    return ServerInfo.SupportsServerCacheReset;
                }

                return false;
            }
        }

        public override bool SupportVirtualFolders
        {
            get { return false; }
        }

        public override bool IsAdvancedDataSource
        {
            get
            {
                return true;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Compares with the cached session secret; oldPassword must not be null.
        /// </summary>
        public bool ValidateOldPassword(string oldPassword)
        {
            var result = oldPassword.Equals(StringUtils.SecureStringToString(cachePassword));

            return result;
        }

        /// <summary>
        /// Replaces only the cached session secret; the stored Password does not change.
        /// </summary>
        public void SetCachePassword(string newPassword)
        {
            cachePassword = StringUtils.ToSecureString(newPassword);
        }

        /// <summary>
        /// Compares as System.Version, component by component. For example, server "5.2.1" against
        /// "5.1" gives true, and "4.2" against "4.3" gives false. An unset version gives false, and
        /// a string System.Version cannot parse throws.
        /// </summary>
        public bool IsSupportedSinceVersion(string version)
        {
            if (string.IsNullOrEmpty(ServerVersion))
            {
                return false;
            }

            System.Version v = new System.Version(ServerVersion);

            return v >= new System.Version(version);
        }
    }
}
