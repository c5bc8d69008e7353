/*
 * Handles the server side of this data source. It logs on to the remote server, keeps the session
 * alive, and reads and writes connections, settings and roaming data through Client. Login calls
 * PromptLogin, which chooses a credential source, then runs the two two-factor checks; every path
 * ends in ValidateSaveLogin, which turns LoginInfo.Result into an open session, a cancel or an
 * exception. IsLogged is the keep-alive timer's Enabled flag, so opening a session starts the
 * timer and Logoff or a failed keep-alive stops it. GetDataSourceSettings must run before
 * GetConnections, because it fills the record array that GetConnections converts into Connection
 * objects.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Timers;
using System.Web.Services.Protocols;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System.Security.Principal;
using Daldevel.Server.Models;
using static Daldevel.RemoteDesktopManager.Kernel;
using SecurityManager = Daldevel.RemoteDesktopManager.Managers.SecurityManager;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public partial class RDMSConnectionDataSource
	{
		#region Properties

		/// <summary>
		/// Its Enabled flag is the only storage behind IsLogged. This timer therefore both runs the
		/// periodic keep-alive check and records whether a session is open.
		/// </summary>
		private readonly Timer timerKeepAlive = new Timer();
		/// <summary>
		/// Carries version bytes from HasSecurityChanged to HasSessionChanged. HasSessionChanged
		/// uses them once and sets the field to null, so its next call asks the server. Because the
		/// field starts as an array rather than null, the first HasSessionChanged call does not
		/// query the server.
		/// </summary>
		private byte[] lastCurrentMaxVersion = new byte[8];
		/// <summary>
		/// Filled by the ServerInfo getter, and only with an answer that did not fail. Logoff and
		/// ResetConnectionCache set it back to null, which makes the next ServerInfo read fetch
		/// again.
		/// </summary>
		private WebServerInfo cachedServerInfo;
		/// <summary>
		/// Cleared together with cachedServerInfo in Logoff.
		/// </summary>
		private WebServerInfo twoFactorServerType;
		/// <summary>
		/// Holds the secret of the current session, set by ValidateSaveLogin and cleared by
		/// ResetCredentialCache. It is the fallback password in GetCurrentPassword, DuoLogin and
		/// UpdateUserCache.
		/// </summary>
		private SecureString cachePassword;
		/// <summary>
		/// Set by a successful ValidateSaveLogin. While it is true, Login reuses LoggedUserName and
		/// cachePassword, and PromptLogin may skip the dialog. ResetCredentialCache clears it.
		/// </summary>
		private bool overridePromptFor;
		/// <summary>
		/// Holds the last full connection list received. GetDataSourceSettings hands it out again
		/// when the server reports the list as cached.
		/// </summary>
		private RDMOConnectionInfo[] connectionDataCache;
		/// <summary>
		/// Holds the records for the next GetConnections call. GetDataSourceSettings sets it to
		/// null before each request, so a response without connections makes GetConnections return
		/// an empty array.
		/// </summary>
		private RDMOConnectionInfo[] dataSourceSettingsConnectionData;
		/// <summary>
		/// Server version recorded at the last successful ValidateSaveLogin. Unlock uses it when a
		/// newer LoginInfo carries no version.
		/// </summary>
		private string lastServerVersion;
		
		#endregion

		#region Constructors

		public RDMSConnectionDataSource()
		{
			// The interval is in milliseconds. The timer only fires while IsLogged is true,
			// because IsLogged sets Enabled.
			timerKeepAlive.Interval = 600000; //Every 10 minutes
			timerKeepAlive.Elapsed += TimerKeepAliveElapsed;
			// Gives the web client a back-reference to this data source; Dispose clears it.
			clientWebApi.DataSource = this;
            TwoFactorServerInfo = new TwoFactorInfo();
		}
		#endregion

		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread, so the keep-alive check is
		/// marshalled through UIService.Invoke. In offline mode nothing runs.
		/// </summary>
		private void TimerKeepAliveElapsed(object sender, EventArgs e)
		{
			if (OfflineManager.IsOffline)
			{
				return;
			}

			try
			{
				UIService.Invoke(new Action(KeepAlive));
			}
			catch (Exception ex)
			{
				// Exceptions whose message mentions a disposed object or an Invoke that cannot be
				// called are dropped without logging. All other exceptions go to the debug log, so
				// none leave the timer handler.
				if (!ex.Message.Contains("Cannot access a disposed object") && !ex.Message.Contains("Invoke or BeginInvoke cannot be called"))
				{
					LogManager.LogDebug(ex);
				}
			}
		}

		/// <summary>
		/// When IsLive reports the session as gone, the client is logged off and the timer stopped.
		/// Because IsLogged reads the timer's Enabled flag, this also marks the data source as
		/// logged off, but the cached server info and credentials stay.
		/// </summary>
		private void KeepAlive()
		{
			if (!IsLive)
			{
				Client.LogOff();
				timerKeepAlive.Enabled = false;
			}
		}

		/// <summary>
		/// Returns false for an empty Server, and true with no network call when PingOnlineMethod
		/// is None. Otherwise it returns the result of the URL probe. Any exception is logged
		/// silently and counts as not online.
		/// </summary>
		public override bool PingOnline()
		{
		    try
		    {
			    if (string.IsNullOrEmpty(Server))
			    {
				    return false;
			    }

			    if (PingOnlineMethod == PingOnlineMethod.None)
			    {
				    return true;
			    }

			    return PingManager.IsUrlOnlineAndroid(Server);
		    }
		    catch (Exception ex)
		    {
			    LogManager.LogSilentError(ex);
			    return false;
		    }
		}

	    #region Data Source Engine

	    /// <summary>
	    /// Converts the records left by the last GetDataSourceSettings call into Connection
	    /// objects. If that call found no connections or has not run, an empty array is returned.
	    /// </summary>
	    public override Connection[] GetConnections()
		{
			using (CreateGetConnectionsStopWatch())
			{
				List<RDMOConnectionInfoWrapper> connectionDatabaseFormat;

				if (dataSourceSettingsConnectionData != null)
				{
					using (CreateGetConnectionsToConnectionStopWatch())
					{
						// Each record is wrapped so that AddConnectionsFromRDMFormat can attach
						// the decoded Connection to it later.
						connectionDatabaseFormat = dataSourceSettingsConnectionData.Select(connectionInfo => new RDMOConnectionInfoWrapper { ConnectionInfo = connectionInfo }).ToList();
					}
				}
				else
				{
					return new Connection[0];
				}

				var result = new List<Connection>();
                AddConnectionsFromRDMFormat(connectionDatabaseFormat, result);
				LogConnectionListResults(result);
                // Clearing the wrappers drops their references to the raw records and decoded
                // connections once the result list holds the finished objects.
                connectionDatabaseFormat.ForEach(wrapper => wrapper.Clear());

				return result.ToArray();
			}
		}

		public override bool DeleteConnection(Connection connection)
		{
			return Client.DeleteConnection(connection);
		}

		/// <summary>
		/// Returns null when the server gave no result entity. Otherwise it returns the server's
		/// Exists flag, even after a failed save whose error has already been shown to the user.
		/// </summary>
		public override bool? SaveConnection(Connection connection)
		{
			using (DebugStopwatchManager.Create("RDMS.RDM.Business.DataSources.RDMSConnectionDataSource.SaveConnection", true, ProfilerLevel.Debug))
			{
				BaseResultEntity resultEntity = Client.SaveConnection(RDMSBusinessHelper.ToRDMOConnectionInfo(this, connection, SecurityProviderManager.Provider));

				if (resultEntity == null)
				{
					return null;
				}

				if (resultEntity.Result != SaveResult.Successed)
				{
					RDMOManager.ShowSaveResultError(resultEntity.Result, resultEntity.ErrorMessage);
				}
				return resultEntity.Exists;
			}
		}

        /// <summary>
        /// Stores the override content under the current user's ID, or under the ID type's default
        /// value when SecurityManager has no user ID.
        /// </summary>
        public override void SaveConnectionOverrides(string content)
        {
            RDMOConnectionOverrideInfo connectionOverride = new RDMOConnectionOverrideInfo();

            connectionOverride.Data = content;
            connectionOverride.ID = SecurityManager.UserInfoID.GetValueOrDefault();

            var resultEntity = Client.SaveConnectionOverride(connectionOverride);
        }

		/// <summary>
		/// Converts all connections in one batch and returns true only for SaveResult.Successed.
		/// Any other result is first shown to the user through RDMOManager.
		/// </summary>
		public override bool SaveConnections(Connection[] connections)
		{
			BaseResultEntity resultEntity = Client.SaveConnections(RDMSBusinessHelper.ToRDMOConnectionInfos(this, connections, SecurityProviderManager.Provider));

			if (resultEntity.Result != SaveResult.Successed)
			{
				RDMOManager.ShowSaveResultError(resultEntity.Result, resultEntity.ErrorMessage);
			}

			return resultEntity.Result == SaveResult.Successed;
		}

	    /// <summary>
	    /// Sends the current cache ID, cache version and repository so the server can tell whether
	    /// the connection list changed. A cancel on the client or a null answer raises
	    /// UserCancelConnectionException, and so does a server that forbids requested Windows
	    /// authentication, after an error message.
	    /// </summary>
	    public override DataSourceSettings GetDataSourceSettings()
	    {
	        if (!IsWindowsAuthenticationAllowed())
	        {
	            UIService.ShowErrorMessage(MsgResources.WindowsAuthenticationIsDisabled, false);
	            throw new UserCancelConnectionException();
	        }

	        dataSourceSettingsConnectionData = null;

	        var dataSourceSettings = Client.GetData(ConnectionCacheID, ConnectionCacheVersion, RepositoryManager.RepositoryID);

	        if (Client.UserCanceled || dataSourceSettings == null)
	        {
	            throw new UserCancelConnectionException();
	        }

	        // Only responses that carry connections update the cache ID, the version and the
	        // repository.
	        if (dataSourceSettings.IncludeConnections)
	        {
	            // Intelligent session caching keeps a separate cache ID. HasSecurityChanged
	            // compares against the same choice of ID.
	            ConnectionCacheID = SessionCachingType == SessionCachingType.Intelligent ? dataSourceSettings.IntelligentCacheID : dataSourceSettings.ConnectionCacheID;
	            ConnectionCacheVersion = dataSourceSettings.Version;

	            // An empty repository ID and the string form of Guid.Empty both select the default
	            // repository.
	            if (string.IsNullOrEmpty(dataSourceSettings.RepositoryID) || dataSourceSettings.RepositoryID == Guid.Empty.ToString())
	            {
	                RepositoryID = RepositoryManager.DefaultRepositoryIDString;
	            }
	            else
	            {
	                RepositoryID = dataSourceSettings.RepositoryID;
	            }

	            // A cached answer reuses the array from the last full download. A fresh list both
	            // feeds GetConnections and replaces that cache.
	            if (dataSourceSettings.IsConnectionCached)
	            {
	                dataSourceSettingsConnectionData = connectionDataCache;
	            }
	            else
	            {
	                dataSourceSettingsConnectionData = dataSourceSettings.Connections;
	                connectionDataCache = dataSourceSettings.Connections;
	            }
	        }

	        return CreateDataSourceSettingsResults(dataSourceSettings);
	    }

	    public override void SaveDataSourceSettings(DataSourceSettings dataSourceSettings)
	    {
	        Client.SaveDataSourceSettings(RDMSBusinessHelper.ToRDMODataSourceSettings(dataSourceSettings));
	    }

	    public override DataSourceSettingHistoryEntity[] GetDataSourceSettingHistories()
	    {
	        return Client.GetDataSourceSettingHistories();
	    }

	    public override string GetDataSourceSettingHistoryData(int historyID)
	    {
	        return Client.GetDataSourceSettingHistoryData(historyID);
	    }

	    public override bool DeleteDataSourceSettingHistory(int historyId)
	    {
	        return Client.DeleteDataSourceSettingHistory(historyId);
	    }

	    public override byte[][] GetServerVersions()
	    {
	        return Client.GetServerVersions();
	    }

	    /// <summary>
	    /// In offline mode null is returned without a server call. Null is also returned when the
	    /// server has no setting of that type.
	    /// </summary>
	    public override string GetUserRoamingSettings(UserRoamingSettingType settingType, string cacheId)
	    {
	        if (OfflineManager.IsOffline)
	        {
	            return null;
	        }

	        UserRoamingSettingModel roamingSetting = Client.GetUserRoamingSettings(settingType, cacheId);

	        if (roamingSetting != null)
	        {
	            return roamingSetting.Setting;
	        }

	        return null;
	    }

	    /// <summary>
	    /// In offline mode the setting is not sent to the server.
	    /// </summary>
	    public override void SaveUserRoamingSettings(UserRoamingSettingType settingType, string cacheId, string data)
	    {
	        if (OfflineManager.IsOffline)
	        {
	            return;
	        }

	        var roamingSetting = new UserRoamingSettingModel();
	        roamingSetting.CacheID = cacheId;
	        roamingSetting.SettingType = settingType;
	        roamingSetting.Setting = data;

	        var result = Client.SaveUserRoamingSetting(roamingSetting);
	    }

	    /// <summary>
	    /// Reports the same 4.0 minimum that CreateServerVersionWarning checks after login.
	    /// </summary>
	    public override string GetErrorMessageInformation()
	    {
	        return string.Format(MsgResources.YourDaldevelServerXIsNoLongerSupportedTheMinimalSupportedVersionIsY, ServerVersion, new System.Version(4, 0));
	    }
        #endregion

        #region Implement Overrides

        /// <summary>
        /// Filters the connections ConnectionManager already holds; no server request is made.
        /// </summary>
        public override Connection[] GetSecureConnectionGroups()
        {
            return ConnectionManager.Connections.Where(connection => connection.IsSecureGroup).ToArray();
        }

        /// <summary>
        /// Copies the login-related settings onto dataSource after the base copy; a target of
        /// another type only gets the base copy. Password goes through its property, so the
        /// target's SafePassword is produced by a fresh encryption.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            var target = dataSource as RDMSConnectionDataSource;

            if (target == null)
            {
                return;
            }

            target.Password = Password;
            target.AlwaysAskForPassword = AlwaysAskForPassword;
            target.PromptForUserName = PromptForUserName;
            target.PromptForOfflineMode = PromptForOfflineMode;
            target.SessionCachingType = SessionCachingType;
            target.UserName = UserName;
            target.Server = Server;
            target.PopupLicenseExpiration = PopupLicenseExpiration;
            target.UseWindowsAuthentication = UseWindowsAuthentication;
        }

        /// <summary>
        /// True only once a server version is known and is at least RDMSVersion.Version43 (see
        /// IsSupportedSinceVersion).
        /// </summary>
        public override bool CanMigrateDataSource()
        {
            return IsSupportedSinceVersion(RDMSVersion.Version43);
        }

        public override void ClearCredentials()
        {
            base.ClearCredentials();
            Password = string.Empty;
            UserName = string.Empty;
        }

        /// <summary>
        /// Clearing the stored password and forcing AlwaysAskForPassword, which PromptForPassword
        /// mirrors, makes every later login ask for the password.
        /// </summary>
        public override void DisableDataSourcePassword()
        {
            base.DisableDataSourcePassword();
            SafePassword = string.Empty;
            AlwaysAskForPassword = true;
        }

        /// <summary>
        /// Only breaks the client's back-reference set in the constructor.
        /// </summary>
        public override void Dispose()
        {
            clientWebApi.DataSource = null;
        }

        /// <summary>
        /// Remote commands go through the server only when SupportRemoteCommandsThroughDataSource
        /// is true, which follows the server's proxy flag. Otherwise the base implementation runs
        /// them.
        /// </summary>
        public override void ExecuteBatchRemoteCommands(RemoteCommandBatchContext batch)
        {
            if (!SupportRemoteCommandsThroughDataSource)
            {
                base.ExecuteBatchRemoteCommands(batch);
                return;
            }

            RemoteCommandHelper.ExecuteBatchRemoteCommands(batch, Client.ExecuteBatchRemoteCommands);
        }

        public override T ExecuteRemoteCommand<T, U>(string commandName, ConnectionContext context, U parameter)
        {
            if (!SupportRemoteCommandsThroughDataSource)
            {
                return base.ExecuteRemoteCommand<T, U>(commandName, context, parameter);
            }

            return RemoteCommandHelper.ExecuteRemoteCommand<T, U>(commandName, context, parameter, Client.ExecuteRemoteCommand);
        }

        /// <summary>
        /// The base lock always runs. IsLocked is set only when AllowLock is true, and AllowLock is
        /// false whenever DisableLock is set.
        /// </summary>
        public override void Lock()
        {
            base.Lock();

            if (AllowLock)
            {
                IsLocked = true;
            }
        }

        public override void Login()
        {
            Login(true);
        }

        /// <summary>
        /// Runs the full logon sequence and returns LoginInfo.Result. If a session is already open,
        /// it returns Successful without contacting the server. If the server forbids the requested
        /// Windows authentication, it marks the attempt cancelled and returns Undetermined.
        /// </summary>
        public ServerLoginResult Login(bool useCredentials)
        {
            if (!IsWindowsAuthenticationAllowed())
            {
                UIService.ShowErrorMessage(MsgResources.WindowsAuthenticationIsDisabled, false);
                UserCancelled = true;
                return ServerLoginResult.Undetermined;
            }

            if (IsLogged)
            {
                return ServerLoginResult.Successful;
            }

            Client.PrepareLogin();

            string userName = GetNormalizedUserName(true);
            string password = VariableManager.ExpandVariables(Password);

            // After an earlier successful login, and until ResetCredentialCache, the logged user
            // name and the cached secret replace the configured ones. This lets a re-login after
            // Logoff(false) go through without a prompt.
            if (overridePromptFor)
            {
                userName = LoggedUserName;
                password = StringUtils.SecureStringToString(cachePassword);
            }

            // The order matters. PromptLogin sets LoginInfo, CheckLogin2FA builds TwoFactorInfo
            // from it, and CheckTwoFactorLogin may replace LoginInfo once a code is accepted. Both
            // checks return at once when the client was cancelled.
            PromptLogin(useCredentials, ref userName, ref password, true);
            CheckLogin2FA(userName, password, useCredentials);
            CheckTwoFactorLogin(password, ref userName);

            // The offline hash and user name let a later offline login or unlock be checked
            // locally through IsOfflineHashValid. userName has already been replaced by the
            // server's spelling, through the ref parameter.
            SecurityManager.OfflineHash = GenerateHash(password);
            SecurityManager.OfflineUserName = userName;

            // If PromptLogin already opened a session, this returns at its IsLogged check. It does
            // the work when no session is open yet, for example after a two-factor code was
            // accepted in CheckTwoFactorLogin.
            ValidateSaveLogin(userName, password, !PromptForPassword, true, false);

            return LoginInfo.Result;
        }

        /// <summary>
        /// Contacts the server only when a session is open. A WebException from that call is logged
        /// silently and the local state is still cleared; any other exception propagates before the
        /// cleanup.
        /// </summary>
        public override void Logoff(bool resetCredentials = true)
        {
            if (IsLogged)
            {
                try
                {
                    LogManager.LogDebug("Logging off from the server", DebugLevel.General, false);
                    Client.LogOff();
                }
                catch (WebException ex)
                {
                    LogManager.LogSilentErrorWithoutErrorHandling(ex);
                }
            }

            // Dropping the cached server info makes ServerInfo fetch it again on next use. Setting
            // IsLogged to false stops the keep-alive timer.
            cachedServerInfo = null;
            twoFactorServerType = null;
            IsLogged = false;
            Client.ResetWebClient();
            LoginInfo = null;

            LogManager.LogDebug("Logged off from the server", DebugLevel.General, false);
            ((RDMSSecuritySubDataSource)Security).ResetCachedUserTwoFactorInfo();

            // With resetCredentials false, the session state, LoggedUserName and cachePassword are
            // kept, so the next Login can reuse them without a prompt. UpdateUserCache relies on
            // this.
            if (resetCredentials)
            {
                DataSourceManager.RemoveSessionState(ID.ToString());
                DataSourceAuthenticationManager.Logoff(this);
                ResetCredentialCache();
            }
        }

        /// <summary>
        /// Marks the offline cache dirty when a login-related setting differs from original. The
        /// flag is set first, and each early return leaves it set. Only when no check returns is it
        /// cleared again. An already dirty cache, or an original of another type, returns without
        /// any change.
        /// </summary>
        public override void OfflineCacheDirty(BaseConnectionDataSource original)
        {
            base.OfflineCacheDirty(original);

            if (IsOfflineCacheDirty)
            {
                return;
            }

            var originalDataSource = original as RDMSConnectionDataSource;

            if (originalDataSource == null)
            {
                return;
            }

            IsOfflineCacheDirty = true;

            if (originalDataSource.PromptForPassword != PromptForPassword)
            {
                return;
            }

            if (originalDataSource.PromptForUserName != PromptForUserName)
            {
                return;
            }

            if (OriginalCompare(originalDataSource.SafePassword, SafePassword))
            {
                return;
            }

            if (OriginalCompare(originalDataSource.Server, Server))
            {
                return;
            }

            if (OriginalCompare(originalDataSource.UserName, UserName))
            {
                return;
            }

            if (originalDataSource.UseWindowsAuthentication != UseWindowsAuthentication)
            {
                return;
            }

            IsOfflineCacheDirty = false;
        }

        /// <summary>
        /// The base reset runs first, then the server info is dropped so it is read again.
        /// </summary>
        public override void ResetConnectionCache()
        {
            base.ResetConnectionCache();
            cachedServerInfo = null;
        }

        /// <summary>
        /// Clearing overridePromptFor makes the next Login use the configured user name and
        /// password again.
        /// </summary>
        public override void ResetCredentialCache()
        {
            LoggedUserName = null;
            cachePassword = null;
            overridePromptFor = false;
        }

        /// <summary>
        /// Refreshes the current user's details from the server before the base reset. A failed
        /// refresh logs off but keeps the credentials (see UpdateUserCache).
        /// </summary>
        public override void RestUserCache()
        {
            UpdateUserCache();
            base.RestUserCache();
        }

        /// <summary>
        /// Re-authenticates a locked data source. checkCached is false, so PromptLogin skips the
        /// cached-credentials shortcut and shows the login dialog unless shell or Windows
        /// credentials apply. The user name is asked for only when none is configured and
        /// PromptForUserName is set.
        /// </summary>
        public override bool Unlock()
        {
            string userName = GetNormalizedUserName(true);
            string password = VariableManager.ExpandVariables(Password);
            bool checkCached = false;
            bool promptForUserName = string.IsNullOrEmpty(userName) && PromptForUserName;

            PromptLogin(checkCached, ref userName, ref password, promptForUserName);

            if (Client.UserCanceled)
            {
                return false;
            }

            // A Successful result needs no two-factor step; only the offline hash and user name
            // are refreshed.
            if (LoginInfo.Result == ServerLoginResult.Successful)
            {
                SecurityManager.OfflineHash = GenerateHash(password);
                SecurityManager.OfflineUserName = userName;
                return true;
            }

            if (LoginInfo.Result == ServerLoginResult.InvalidCredentials)
            {
                UIService.ShowErrorMessage(MsgResources.InvalidUserNameOrPasswordPleaseVerifyYourCredentials, false);
                return false;
            }

            // A LoginInfo without a version falls back to the version recorded at the last
            // successful login.
            if (LoginInfo != null && string.IsNullOrEmpty(LoginInfo.ServerVersion))
            {
                LoginInfo.ServerVersion = lastServerVersion;
            }

            // For other results the two-factor step runs and ValidateSaveLogin decides. It may
            // throw for rejected accounts, or return early when a cancel was set.
            CheckTwoFactorLogin(password, ref userName);

            SecurityManager.OfflineHash = GenerateHash(password);
            SecurityManager.OfflineUserName = userName;

            ValidateSaveLogin(userName, password, !PromptForPassword, true, false);

            if (Client.UserCanceled)
            {
                return false;
            }

            return LoginInfo.Result == ServerLoginResult.Successful;
        }

        /// <summary>
        /// Does no work and always reports success.
        /// </summary>
        public override bool Upgrade(bool silent, LogManager.LogMessageDelegate logMessage = null)
        {
            return true;
        }

        /// <summary>
        /// Each factory returns the server-backed variant of its sub data source. Logoff relies on
        /// Security being an RDMSSecuritySubDataSource when it casts it back.
        /// </summary>
        protected override AttachmentSubDataSource CreateAttachmentSubDataSource()
        {
            return new RDMSAttachmentSubDataSource();
        }

        protected override HandbookSubDataSource CreateHandbookSubDataSource()
        {
            return new RDMSHandbookSubDataSource();
        }

        protected override InformationSubDataSource CreateInformationSubDataSource()
        {
            return new RDMSInformationSubDataSource();
        }

        protected override LogSubDataSource CreateLogSubDataSource()
        {
            return new RDMSLogSubDataSource();
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new RDMSSecuritySubDataSource();
        }

        protected override StateSubDataSource CreateStateSubDataSource()
        {
            return new RDMSStateSubDataSource();
        }

        protected override TodoSubDataSource CreateTodoSubDataSource()
        {
            return new RDMSTodoSubDataSource();
        }
        #endregion

        #region 2FA

        #region 2FA Methods

	    /// <summary>
	    /// Picks the error text for the configured two-factor type. Types without a case show no
	    /// message.
	    /// </summary>
	    private void ShowWrong2FAMessage()
	    {
	        switch (TwoFactorInfo.AuthenticationType)
	        {
	            case TwoFactorAuthenticationType.GoogleAuthenticator:
	                UIService.ShowErrorMessage(MsgResources.UnableToValidateYourGoogleAuthenticator, false);
	                break;
	            case TwoFactorAuthenticationType.Yubikey:
	                UIService.ShowErrorMessage(MsgResources.UnableToValidateYourYubikey, false);
	                break;
	            case TwoFactorAuthenticationType.Email:
	                UIService.ShowErrorMessage(MsgResources.UnableToValidateYourEmailCode, false);
	                break;
	            case TwoFactorAuthenticationType.Sms:
	                UIService.ShowErrorMessage(MsgResources.UnableToValidateYourSmsCode, false);
	                break;
	            case TwoFactorAuthenticationType.SafeNet:
	                UIService.ShowErrorMessage(MsgResources.UnableToValidateYourSafeNetCode, false);
	                break;
	            case TwoFactorAuthenticationType.AuthAnvil:
	                UIService.ShowErrorMessage(MsgResources.UnableToValidateYourAuthAnvilCode, false);
	                break;
	            case TwoFactorAuthenticationType.Radius:
	                UIService.ShowErrorMessage(MsgResources.UnableToValidateYourRadiusPassCode, false);
	                break;
            }
	    }

        #endregion

	    #endregion


        #region Methods

		/// <summary>
		/// True only when this data source uses Windows authentication and the server has it
		/// enabled. IsWindowsAuthenticationAllowed differs only when UseWindowsAuthentication is
		/// false: this method returns false, while that one returns true.
		/// </summary>
		public bool GetWindowsAuthentication()
		{
			if (UseWindowsAuthentication)
			{
				return ServerInfo.WindowsAuthenticationEnabled;
			}

			return false;
		}

		/// <summary>
		/// Blocks login only when Windows authentication is requested but disabled on the server.
		/// Reading ServerInfo may contact the server the first time.
		/// </summary>
		private bool IsWindowsAuthenticationAllowed()
		{
			if (UseWindowsAuthentication)
			{
				return ServerInfo.WindowsAuthenticationEnabled;
			}

			return true;
		}

        /// <summary>
        /// Any exception from the login call becomes a TryGoOffline result that carries the
        /// exception message. The exception is an HTTP 401 response, which becomes Forbidden
        /// instead. ValidateSaveLogin later turns TryGoOffline into TryGoOfflineException, and
        /// Forbidden falls to its default invalid-credentials error.
        /// </summary>
        private RDMSLoginInfo DoLoginRepositorySpecific(string userName, RDMOLoginParameters loginParameters)
	    {
	        if (!IsWindowsAuthenticationAllowed())
	        {
	            UIService.ShowErrorMessage(MsgResources.WindowsAuthenticationIsDisabled, false);
	            UserCancelled = true;
	            return new RDMSLoginInfo() { Result = ServerLoginResult.Undetermined };
	        }

	        RDMSLoginInfo info = null;

	        try
	        {
	            info = Client.Login(userName, loginParameters);
	        }
	        catch (Exception ex)
	        {
	            info = new RDMSLoginInfo();
	            info.Result = ServerLoginResult.TryGoOffline;
	            info.ErrorMessage = ex.Message;

	            var webException = ex as WebException;
	            if (webException != null)
	            {
	                var response = webException.Response as HttpWebResponse;
	                if (response != null)
	                {
	                    if (response.StatusCode == HttpStatusCode.Unauthorized)
	                    {
	                        info.Result = ServerLoginResult.Forbidden;
	                    }
	                }
	            }
	        }

	        return info;
	    }

	    /// <summary>
	    /// With Windows authentication and an authenticated current identity, that identity's name
	    /// is used instead of UserName. Otherwise UserName is returned, with variables expanded
	    /// unless expandVariables is false; Description passes false to show the raw value.
	    /// </summary>
	    private string GetNormalizedUserName(bool expandVariables = true)
		{
			if (GetWindowsAuthentication())
			{
				WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
				if (windowsIdentity.IsAuthenticated)
				{
					return windowsIdentity.Name;
				}
			}

	        if (expandVariables)
	        {
	            return VariableManager.ExpandVariables(UserName);
	        }

	        return UserName;
	    }

	    /// <summary>
	    /// The stored password wins; the session's cached secret is used only when none is stored.
	    /// </summary>
	    private string GetCurrentPassword()
	    {
	        if (!string.IsNullOrEmpty(Password))
	        {
	            return Password;
	        }

	        return StringUtils.FromSecureString(cachePassword);
	    }

	    /// <summary>
	    /// Under Windows authentication the hash is taken from the current user's SID value, not
	    /// the password. IsOfflineHashValid makes the same choice, so stored and checked values
	    /// come from the same input.
	    /// </summary>
	    private string GenerateHash(string password)
	    {
	        if (GetWindowsAuthentication())
	        {
	            WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
	            if (windowsIdentity.User != null)
	            {
	                return EncryptionManager.CreateHash(windowsIdentity.User.Value);
	            }
	        }

	        return EncryptionManager.CreateHash(password);
	    }

	    private bool IsOfflineHashValid(string userName, string password)
	    {
	        if (GetWindowsAuthentication())
	        {
	            WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
	            if (windowsIdentity.User != null)
	            {
	                return SecurityManager.IsOfflineHashValid(userName, windowsIdentity.User.Value);
	            }
	        }

	        return SecurityManager.IsOfflineHashValid(userName, password);
	    }

	    /// <summary>
	    /// Performs one server login and is used for two-factor codes and setup. A SOAP fault is
	    /// logged and gives null. A WebException gives null when OfflineManager switches to offline
	    /// mode, and is rethrown otherwise. Other exceptions propagate.
	    /// </summary>
	    private RDMSLoginInfo Login(string userName, string password, string twoFactorID = "", TwoFactorInfo twoFactorInfo = null)
	    {
	        if (!IsWindowsAuthenticationAllowed())
	        {
	            UIService.ShowErrorMessage(MsgResources.WindowsAuthenticationIsDisabled, false);
	            UserCancelled = true;
	            return new RDMSLoginInfo() { Result = ServerLoginResult.Undetermined };
	        }

	        var parameters = new RDMOLoginParameters();
	        parameters.Version = Kernel.ApplicationService.Version;
	        parameters.Client = Kernel.ApplicationService.ClientApplication.ToString();
	        parameters.Platform = Kernel.ApplicationService.ClientPlatform.ToString();
	        parameters.Password = password;
	        parameters.TwoFactorID = twoFactorID;
	        parameters.RepositoryID = RepositoryID;
	        parameters.UseWindowsAuthentication = GetWindowsAuthentication();

	        bool forcePublicIp = false;

	        // If the server cannot be asked whether it needs the client's public IP, the check
	        // counts as off and an empty address is sent.
	        try
	        {
	            forcePublicIp = Client.GetForcePublicIPValidation();
	        }
	        catch
	        {
	        }

	        parameters.PublicIPAddress = forcePublicIp ? NetworkUtils.GetPublicIPAddress() : string.Empty;

	        // Two-factor details are sent to the server as a serialized string.
	        if (twoFactorInfo != null)
	        {
	            parameters.Twofactor = SerializationUtils.SaveObjectToString(twoFactorInfo);
	        }

	        userName = VariableManager.ExpandVariables(userName);

	        try
	        {
	            Kernel.ProfileService.LogDebug("RDMS login", ProfilerLevel.Debug);
	            return Client.Login(userName, parameters);
	        }
	        catch (SoapException ex)
	        {
	            LogManager.LogSilentError(ex);
	            return null;
	        }
	        catch (WebException)
	        {
	            if (OfflineManager.GoOfflineFromException())
	            {
	                return null;
	            }

	            throw;
	        }
	    }

	    /// <summary>
	    /// Checks offline credentials against the stored hash. It updates the existing LoginInfo in
	    /// place, or a new Undetermined one, to Successful or InvalidCredentials.
	    /// </summary>
	    private RDMSLoginInfo LoginLocalSpecificUserCredentialsAndPassword(string username, string password)
	    {
	        if (LoginInfo == null)
	        {
	            LoginInfo = new RDMSLoginInfo(ServerLoginResult.Undetermined);
	        }

            if (!IsOfflineHashValid(username, password))
            {
				LoginInfo.Result = ServerLoginResult.InvalidCredentials;
            }
            else
            {
                LoginInfo.Result = ServerLoginResult.Successful;
            }

	        return LoginInfo;
	    }

        /// <summary>
        /// Acts on LoginInfo.Result. Results that count as success open the session, most failures
        /// throw RDMSLoginException after HandleResultFail, and two mark the client cancelled and
        /// return without throwing. It does nothing when the client is cancelled or a session is
        /// already open. hash is the secret used to authenticate, and it becomes the cached
        /// password.
        /// </summary>
        private void ValidateSaveLogin(string userName, string hash, bool savePassword, bool hasSession = true, bool bypass2FA = false)
        {
			if (LoginInfo == null)
			{
				// With no LoginInfo yet, offline mode counts as success and online mode as
				// Undetermined, which falls to the default invalid-credentials case.
				LoginInfo = new RDMSLoginInfo(IsOffline ? ServerLoginResult.Successful : ServerLoginResult.Undetermined);
			}

			if (Client.UserCanceled) { return; }
			if (IsLogged) { return; }

			Exception exception;

            switch (LoginInfo.Result)
			{
				// The two-factor results open the session as well; the code prompt and setup
				// checks happen in CheckLogin2FA and CheckTwoFactorLogin.
				case ServerLoginResult.Successful:
				case ServerLoginResult.ServerSubscriptionGracePeriod:
				case ServerLoginResult.TwoFactorRequired:
				case ServerLoginResult.TwoFactorOptional:
				case ServerLoginResult.TwoFactorMustConfigure:
				case ServerLoginResult.TwoFactorNotConfigured:
				    {
				        IsLogged = true;
				        LoggedUserName = userName;
				        cachePassword = StringUtils.ToSecureString(hash);
				        overridePromptFor = true;

				        // With savePassword, the secret is stored in Password unless
				        // AlwaysAskForPassword is set. In that case null clears it, because the
				        // setter maps null to an empty SafePassword.
				        if (savePassword)
				        {
				            Password = AlwaysAskForPassword ? null : hash;
				            OptionManager.SaveOptions(false);
				        }

				        // Without a session key, the credentials are still cached and
				        // overridePromptFor stays set, but IsLogged goes back to false, which
				        // stops the keep-alive timer.
				        if (!hasSession)
				        {
				            IsLogged = false;
				            return;
				        }

						if (LoginInfo.Result == ServerLoginResult.ServerSubscriptionGracePeriod)
						{
							UIService.ShowMessage(MsgResources.YourRemoteDesktopManagerServerSubscriptionIsExpiredYouAreInGracePeriod);
						}
						else
						{
							ShowLicenseExpirationMessage(LoginInfo.ServerExpiration, ID.ToString());
						}

						lastServerVersion = LoginInfo.ServerVersion;

	                    // Registers the session so that Logoff(true) can remove it through
	                    // RemoveSessionState.
	                    DataSourceManager.AddSessionState(new DataSourceSessionState(ID.ToString(), LoggedUserName, string.Empty, cachePassword));

				        CreateServerVersionWarning();
				        return;
				    }

				// Subscription failures and the email/SMS setup failures also mark the client
				// cancelled. Account-state failures (disabled, not approved, locked) only throw.
				case ServerLoginResult.ServerSubscriptionExpired:
					{
						exception = new RDMSLoginException(MsgResources.YourRemoteDesktopManagerServerSubscriptionIsExpired);
						HandleResultFail(exception);
						UserCancelled = true;

						throw exception;
					}
				case ServerLoginResult.InvalidSubscription:
					{
						exception = new RDMSLoginException(MsgResources.TheCurrentDataSourceSubscriptionIsInvalid);
						HandleResultFail(exception);
						UserCancelled = true;

						throw exception;
					}
				case ServerLoginResult.UserDisabled:
					{
						exception = new RDMSLoginException(MsgResources.TheUserIsDisabled);
						HandleResultFail(exception);
						throw exception;
					}
				case ServerLoginResult.UserNotApproved:
					{
						exception = new RDMSLoginException(MsgResources.RDMSUserIsNotApproved);
						HandleResultFail(exception);
						throw exception;
					}
				case ServerLoginResult.UserLocked:
					{
						exception = new RDMSLoginException(MsgResources.TheUserIsLocked);
						HandleResultFail(exception);
						throw exception;
					}
				case ServerLoginResult.TwoFactorMustConfigureEmail:
					{
						exception = new RDMSLoginException(MsgResources.RDMSTwoFactorYouCantConfigureEmail);
                        HandleResultFail(exception);
						UserCancelled = true;
						throw exception;
					}
				case ServerLoginResult.TwoFactorMustConfigureSms:
					{
						exception = new RDMSLoginException(MsgResources.RDMSTwoFactorYouCantConfigureSMS);
                        HandleResultFail(exception);
						UserCancelled = true;
						throw exception;
					}
				case ServerLoginResult.TwoFactorActivatedNotAllowedClientSide:
					{
						// This result and OutOfOfflineTimeFrame report the error and cancel
						// without throwing, so callers see a cancelled client instead of an
						// exception.
						exception = new RDMSLoginException(MsgResources.RDMSTwoFactorActivatedNotAllowedClientSide);
						Client.UserCanceled = true;
						HandleResultFail(exception);
						UserCancelled = true;
						return;
					}
				case ServerLoginResult.TryGoOffline:
					{
						string serverErrorMessage = MsgResources.DVLSNotResponding;

						// When the server gave an error message, it is appended after a blank
						// line.
						if (!string.IsNullOrEmpty(LoginInfo.ErrorMessage))
						{
							serverErrorMessage = serverErrorMessage + Environment.NewLine + Environment.NewLine +
							                     LoginInfo.ErrorMessage;
						}

						throw new TryGoOfflineException(serverErrorMessage);
					}

				case ServerLoginResult.OutOfOfflineTimeFrame:
					{
						exception =
							new RDMSLoginException(MsgResources
								.AccessToTheDataSourceRefusedPleaseContactYourAdministrator);
						Client.UserCanceled = true;
						HandleResultFail(exception);
						UserCancelled = true;
						return;
					}

				default:
				{
					// Covers InvalidCredentials, Forbidden, Undetermined and any result not listed
					// above.
					exception = new RDMSLoginException(MsgResources.InvalidUserNameOrPasswordPleaseVerifyYourCredentials);
                    HandleResultFail(exception);
					throw exception;
				}
			}
        }

        /// <summary>
        /// Runs only after a successful login and fetches the current user with the cached secret.
        /// Any failure logs off but keeps the credentials. A UserCancelConnectionException is
        /// rethrown after the logoff, and every other error is swallowed.
        /// </summary>
        internal void UpdateUserCache()
	    {
            using (DebugStopwatchManager.Create("RDMS.RDM.Business.DataSources.RDMSConnectionDataSource.UpdateUserCache", true, ProfilerLevel.Debug))
            {
                try
                {
                    if (LoginInfo == null || LoginInfo.Result != ServerLoginResult.Successful) { return; }
                    var hash = StringUtils.SecureStringToString(cachePassword);

                    var userInfo = Client.GetCurrentUser(hash);
                    LoginInfo.User = userInfo;
                }
				catch (UserCancelConnectionException)
                {
                    Logoff(false);
                    throw;
                }
                catch
                {
                    Logoff(false);
                }
            }
	    }

		/// <summary>
		/// Closes the session and forgets the cached credentials before the error is shown.
		/// </summary>
		private void HandleResultFail(Exception exception)
	    {
			IsLogged = false;
	        ResetCredentialCache();
	        UIService.ShowErrorMessage(exception.Message, false);
	    }

		/// <summary>
		/// Uses the first credential source that applies, logs in, and hands the result to
		/// ValidateSaveLogin. The order is: credentials found by
		/// DataSourceManager.FindPowerShellCredentials, then Windows authentication, then cached
		/// credentials when checkCached is true, then the login dialog. An empty session key always
		/// leads to hasSession false. cachedUsername and hash are updated through ref so the caller
		/// hashes the values actually used.
		/// </summary>
		private void PromptLogin(bool checkCached, ref string cachedUsername, ref string hash, bool promptForUserName = true)
        {
            bool forcePublicIp = false;

            // Only a user cancel from this query propagates. Any other failure leaves the public
            // IP unsent.
            try
            {
                forcePublicIp = Client.GetForcePublicIPValidation();
            }
            catch (UserCancelConnectionException)
            {
                throw;
            }
            catch
            {
            }

            string publicIP = forcePublicIp ? NetworkUtils.GetPublicIPAddress() : string.Empty;

            var powerShellCredentials = DataSourceManager.FindPowerShellCredentials(ID.ToString());

            if (powerShellCredentials != null)
            {
                var parameters = new RDMOLoginParameters();
                parameters.Version = ApplicationManager.Version;
                parameters.Client = ApplicationManager.Descriptor.ClientApplication.ToString();
                parameters.Platform = ApplicationManager.Descriptor.ClientPlatform.ToString();
                parameters.Password = StringUtils.FromSecureString(powerShellCredentials.Password);
                parameters.RepositoryID = RepositoryID;
                parameters.PublicIPAddress = publicIP;

                LoginInfo = DoLoginRepositorySpecific(powerShellCredentials.UserName, parameters);

                // With no session key the credentials are cached, but no session is kept.
                if (string.IsNullOrEmpty(LoginInfo.SessionKey))
                {
                    ValidateSaveLogin(powerShellCredentials.UserName, StringUtils.FromSecureString(powerShellCredentials.Password), true, false, true);
                    return;
                }

                ValidateSaveLogin(powerShellCredentials.UserName, StringUtils.FromSecureString(powerShellCredentials.Password), true, true, true);
                return;
            }

            if (GetWindowsAuthentication())
            {
                // In offline mode, Windows authentication is checked locally for the stored
                // offline user name, with a null password, since GenerateHash uses the SID
                // instead.
                if (OfflineManager.IsOffline)
                {
                    LoginInfo = LoginLocalSpecificUserCredentialsAndPassword(SecurityManager.OfflineUserName, null);

                    if (string.IsNullOrEmpty(LoginInfo.SessionKey))
                    {
                        ValidateSaveLogin(cachedUsername, null, true, false, false);
                        return;
                    }

                    ValidateSaveLogin(cachedUsername, null, checkCached, true, false);
                    return;
                }

                var parameters = new RDMOLoginParameters();
                parameters.Version = Kernel.ApplicationService.Version;
                parameters.Client = Kernel.ApplicationService.ClientApplication.ToString();
                parameters.Platform = Kernel.ApplicationService.ClientPlatform.ToString();
                parameters.RepositoryID = RepositoryID;
                parameters.UseWindowsAuthentication = GetWindowsAuthentication();
                parameters.PublicIPAddress = publicIP;

                LoginInfo = DoLoginRepositorySpecific(cachedUsername, parameters);

                // The server's name for the user replaces the entered one, so the credential cache
                // and the offline hash use the server's spelling.
                if (LoginInfo.User != null && LoginInfo.User.UserSecurity != null)
                {
                    cachedUsername = LoginInfo.User.UserSecurity.Name;
                }
                else
                {
                    //couldn't get any user information to sync the cache. If 2fa + server setting, assume user configured 2fa under a different account
                    if (LoginInfo.TwoFactorEntity != null)
                    {
                        if (ServerInfo != null)
                        {
                            if (ServerInfo.SupportsCurrentUser2FASave)
                            {
                                cachedUsername = LoginInfo.TwoFactorEntity.UserName;
                            }
                        }
                    }
                }

                if (string.IsNullOrEmpty(LoginInfo.SessionKey))
                {
                    ValidateSaveLogin(cachedUsername, null, true, false, false);
                    return;
                }

                ValidateSaveLogin(cachedUsername, null, true, true, false);
                return;
            }

			// The cached shortcut needs both a user name and a secret. It also needs either a
			// previous successful login, or a profile that prompts for neither the user name nor
			// the password.
			if (checkCached)
			{
				if (!string.IsNullOrEmpty(cachedUsername) && !string.IsNullOrEmpty(hash))
				{
					if (overridePromptFor || (!PromptForUserName && !AlwaysAskForPassword))
					{
					    var parameters = new RDMOLoginParameters();
					    parameters.Version = Kernel.ApplicationService.Version;
					    parameters.Client = Kernel.ApplicationService.ClientApplication.ToString();
					    parameters.Platform = Kernel.ApplicationService.ClientPlatform.ToString();
					    parameters.Password = hash;
					    parameters.RepositoryID = RepositoryID;
					    parameters.PublicIPAddress = publicIP;

						LoginInfo = DoLoginRepositorySpecific(cachedUsername, parameters);

					    if (LoginInfo.User != null && LoginInfo.User.UserSecurity != null)
					    {
					        cachedUsername = LoginInfo.User.UserSecurity.Name;
					    }
					    else
					    {
					        //couldn't get any user information to sync the cache. If 2fa + server setting, assume user configured 2fa under a different account
					        if (LoginInfo.TwoFactorEntity != null)
					        {
					            if (ServerInfo != null)
					            {
					                if (ServerInfo.SupportsCurrentUser2FASave)
					                {
					                    if (!string.IsNullOrWhiteSpace(LoginInfo.TwoFactorEntity.UserName))
					                    {
					                        cachedUsername = LoginInfo.TwoFactorEntity.UserName;
					                    }
					                }
					            }
					        }
					    }
                        
						if (string.IsNullOrEmpty(LoginInfo.SessionKey))
						{
							ValidateSaveLogin(cachedUsername, hash, true, false, false);
							return;
						}

						ValidateSaveLogin(cachedUsername, hash, true, true, true);
						return;
					}
				}
            }

			// PromptForUserName blanks the name so the dialog starts empty. The password is filled
			// in only when PromptForPassword is off.
			if (PromptForUserName)
			{
				cachedUsername = string.Empty;
			}

            var loginResult = UIService.ShowRDMSLogin(!PromptForUserName ? cachedUsername : string.Empty, !PromptForPassword ? hash : string.Empty, PromptForPassword, true);

            if (!loginResult.Canceled)
			{
				// In offline mode, the entered password is checked against the offline hash of the
				// stored offline user name; the user name typed in the dialog is not used.
				if (OfflineManager.IsOffline)
				{
					cachedUsername = SecurityManager.OfflineUserName;
					hash = loginResult.Password;
					LoginInfo = LoginLocalSpecificUserCredentialsAndPassword(SecurityManager.OfflineUserName, loginResult.Password);

					if (string.IsNullOrEmpty(LoginInfo.SessionKey))
					{
					    ValidateSaveLogin(cachedUsername, hash, true, false, false);
					    return;
					}

					ValidateSaveLogin(cachedUsername, hash, checkCached, true, false);
					return;
                }

				// Online, the dialog's values replace the ref arguments before the server login.
				cachedUsername = loginResult.UserName;
				hash = loginResult.Password;

                var parameters = new RDMOLoginParameters();
				parameters.Version = Kernel.ApplicationService.Version;
				parameters.Client = Kernel.ApplicationService.ClientApplication.ToString();
				parameters.Platform = Kernel.ApplicationService.ClientPlatform.ToString();
				parameters.Password = hash;
				parameters.PublicIPAddress = publicIP;
				parameters.RepositoryID = RepositoryID;

				LoginInfo = DoLoginRepositorySpecific(cachedUsername, parameters);

                if (LoginInfo.User != null && LoginInfo.User.UserSecurity != null)
                {
                    cachedUsername = LoginInfo.User.UserSecurity.Name;
                }
                else
                {
                    //couldn't get any user information to sync the cache. If 2fa + server setting, assume user configured 2fa under a different account
                    if (LoginInfo.TwoFactorEntity != null)
                    {
                        if (ServerInfo != null)
                        {
                            if (ServerInfo.SupportsCurrentUser2FASave)
                            {
                                if (!string.IsNullOrWhiteSpace(LoginInfo.TwoFactorEntity.UserName))
                                {
                                    cachedUsername = LoginInfo.TwoFactorEntity.UserName;
                                }
                            }
                        }
                    }
                }

				if (string.IsNullOrEmpty(LoginInfo.SessionKey))
				{
                    ValidateSaveLogin(cachedUsername, hash, true, false, false);
                    return;
				}

                ValidateSaveLogin(cachedUsername, hash, checkCached, true, false);
                return;
			}

			// A cancelled dialog ends the login by exception: either a switch to offline mode or
			// an aborted connection.
			if (loginResult.GoOffline)
			{
				throw new GoOfflineException();
			}

			throw new UserCancelConnectionException();
		}

        /// <summary>
        /// Warns when the license expires within seven days, unless PopupLicenseExpiration is
        /// Never, or AdministratorsOnly and the user is not an administrator. For example, an
        /// expiration two days away gives remaining.Days = 2 and a message, and ten days gives 10
        /// and no message. A date already past gives a negative count and still shows.
        /// </summary>
        private void ShowLicenseExpirationMessage(DateTime? expiration, string dataSourceID)
        {
            if (PopupLicenseExpiration == PopupLicenseExpirationType.Never || PopupLicenseExpiration == PopupLicenseExpirationType.AdministratorsOnly && !SecurityManager.IsAdministrator)
            {
                return;
            }

            if (!expiration.HasValue)
            {
                return;
            }

            // Both sides are cut to whole dates, so the time of day does not change the count.
            TimeSpan remaining = expiration.Value.Date - DateTime.Now.Date;

            if (remaining.Days > 7)
            {
                return;
            }

            IgnoredSystemMessageInfo ignoredMessage = GetIgnoredSystemMessage(dataSourceID, expiration.Value, true);
            // The hash ties a "don't show again" choice to this data source and this exact
            // expiration date. A new expiration date gives a new hash, so the warning appears
            // again.
            string messageHash = EncryptionUtils.CreateSHAHash(dataSourceID + expiration.Value.ToString("yyyy-MM-dd"));

            if (ignoredMessage != null && ignoredMessage.Message == messageHash)
            {
                return;
            }

            if (!UIService.ShowSystemMessage(string.Format(MsgResources.YourLicenseWillExpireInDays, remaining.Days)).DontShowMessageAgain)
            {
                return;
            }

            // An entry is created only when the user asks not to see the message again. Creating
            // it replaces this data source's older entries, and it is then stamped with the hash.
            ignoredMessage = GetIgnoredSystemMessage(dataSourceID, expiration.Value, false);
            ignoredMessage.Message = messageHash;
        }

        /// <summary>
        /// Warns when the server version is unknown or below 4.0. For example, "3.9" compares below
        /// 4.0 and warns, while "4.0" and "5.2.1" pass. A version string that System.Version cannot
        /// parse throws.
        /// </summary>
        private void CreateServerVersionWarning()
        {
            var minimalVersion = new System.Version(4, 0);

            if (!string.IsNullOrEmpty(ServerVersion) && new System.Version(ServerVersion) >= minimalVersion)
            {
                return;
            }

            UIService.ShowWarningMessage(string.Format(MsgResources.YourDaldevelServerXIsNoLongerSupportedTheMinimalSupportedVersionIsY, ServerVersion, minimalVersion), false);
        }
        #endregion

    }
}
