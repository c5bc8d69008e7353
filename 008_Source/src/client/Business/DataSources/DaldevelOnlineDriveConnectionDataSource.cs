/*
 * Keeps a list of connections in a remote file reached through a URL that the web proxy returns,
 * with a local copy under the data sources directory that every read goes through. Reads first
 * call CheckConnection, which downloads the remote file only when it has changed since the stored
 * timestamp and writes it locally under fileWriteLock; the XML is then parsed from the local copy.
 * Writes serialize the whole list, upload it, and only then overwrite the local copy. Between
 * BeginBatch and EndBatch, edits go to an in-memory list that is written once. Login must succeed
 * before the drive URL resolves, and a background task polls CheckConnection and refreshes the
 * view while this data source stays selected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Xml.Serialization;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Daldevel.Utils;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	[Serializable]
	public class DaldevelOnlineDriveConnectionDataSource : BaseXmlConnectionDataSource, ICloudDataSource, IAutoRefreshDataSource
	{
		/// <summary>
		/// Server returns this when no server is set, and ShouldSerializeServer leaves it out of
		/// saved settings.
		/// </summary>
		public const string DefaultServer = "https://portal.example";
		public const string LegacyDefaultServer = "https://legacy.example";

		/// <summary>
		/// Guards reads and writes of the local file, which happen both on caller threads and on
		/// the auto-refresh task.
		/// </summary>
		private readonly object fileWriteLock = new object();
		private string fileName;
		/// <summary>
		/// Cache of the resolved local path; the FileName and UserName setters clear it so it is
		/// rebuilt on the next read.
		/// </summary>
		private string fullFileName;
		private string server;
		private string userName;
		/// <summary>
		/// Password of the last successful login, reused by Login instead of prompting again.
		/// </summary>
		private SecureString previousPassword;

		/// <summary>
		/// The running auto-refresh task. StartDataSourceAutoRefresh starts one only while this is
		/// null, and the task clears it when it stops on cancellation or when another data source
		/// is selected.
		/// </summary>
		private Task driveWatchTask;

		/// <summary>
		/// Cancels the current polling loop. It is cancelled and nulled when going offline, on
		/// unselect, or when no drive URL can be had.
		/// </summary>
		private CancellationTokenSource tokenSource;

		private RDMOLoginInfo rdmoLoginInfo;
		private IRDMOClient webProxy;
		
		/// <summary>
		/// Cached drive file URL. It is cleared after a failed or 403 download, or after an
		/// exception in the refresh loop, so the next access asks the proxy again.
		/// </summary>
		private string daldevelDriveFileUrl;

		/// <summary>
		/// Working list during a batch: BeginBatch fills it, save and delete edit it, and EndBatch
		/// writes it.
		/// </summary>
		private readonly List<Connection> batchConnections = new List<Connection>();
		
		private bool autoRefreshEnable;

		public DaldevelOnlineDriveConnectionDataSource()
		{
			this.CompressContent = true;
			// Seconds between polls; StartNewAutoRefresh raises it to at least 30, or to 60 on the
			// free edition.
			this.AutoRefreshInterval = 300;
			UseDefaultDaldevelOnlineCredentials = false;
			// Timestamp passed to the first conditional download; CheckConnection replaces it each
			// time a non-empty file arrives.
			DevolutionOnlineDriveFileDateTime = DateTime.MinValue;
			server = null;
			IsLogged = false;
		}

		public override bool AllowCustomImageDefaultValue
		{
			get { return false; }
		}

		public override bool AllowLock
		{
			// Locking is offered only when a master key or an unlock string is set.
			get { return !StringUtils.IsNullOrEmpty(MasterKey) || !(StringUtils.IsNullOrEmpty(UnlockString)); }
		}

		public override IImage DashboardImageLarge
		{
			get { return Image.ImageNamed(Properties.Resources.DashboardDODLarge); }
		}

		[XmlIgnore]
		public override int DatabaseVersion
		{
			// Fixed at 0. The setter discards any value, and XmlIgnore keeps it out of saved
			// settings.
			get { return 0; }
			set { }
		}

		public override DataSourceType DataSourceType
		{
			get { return DataSourceType.DaldevelOnlineDrive; }
		}

		public override DataSourceUsage DataSourceUsage
		{
			get { return DataSourceUsage.None; }
		}

		public string FileName
		{
			get { return fileName; }
			set
			{
				fileName = value;
				fullFileName = null;
			}
		}

		public string FullFileName
		{
			get
			{
				// Username lookup order: UserName, then the email from the login result, then the
				// shared RDMOManager user when UseDefaultDaldevelOnlineCredentials is set, then
				// the options user name. If none is found, the getter returns null and caches
				// nothing.
				if (string.IsNullOrEmpty(fullFileName))
				{
					string username = UserName;

					if (string.IsNullOrEmpty(username) && webProxy != null && rdmoLoginInfo != null)
					{
						username = rdmoLoginInfo.UserInfo.Email;
					}

					if (string.IsNullOrEmpty(username))
					{
						if (UseDefaultDaldevelOnlineCredentials)
						{
							username = RDMOManager.LoggedUserName;
						}
					}

					if (string.IsNullOrEmpty(username))
					{
						username = OptionManager.Options.RDMOUserName;
					}

					if (string.IsNullOrEmpty(username))
					{
						return null;
					}

					fullFileName = FileUtils.TrimIllegalFileChars(username + @"\" + (PrivateVaultMode ? "PrivateVault\\" : string.Empty) + FileName);
					fullFileName = FileUtils.Combine(FileManager.GetDataSourcesDirectory(), fullFileName);
				}

				return fullFileName;
			}
		}

		public override IImage ImageLarge
		{
			get { return Image.ImageNamed(Properties.Resources.DataSourceDODLarge); }
		}

		public override IImage ImageSmall
		{
			get { return Image.ImageNamed(Properties.Resources.DataSourceDODSmall); }
		}

		public override bool IsAutoRefreshSupported
		{
			get { return false; }
		}

		public override bool IsCustomOffline
		{
			get { return true; }
		}

		public override bool IsCustomOfflineModeAvailable
		{
			get { return true; }
		}

		[XmlIgnore]
		public override bool IsLogged
		{
			get { return base.IsLogged; }
			set { base.IsLogged = value; }
		}

		public override bool IsUpgradeRequired
		{
			get { return false; }
		}

		[XmlIgnore]
		public string Password
		{
			get
			{
				// Gives an empty string rather than null when nothing is stored.
				if (string.IsNullOrEmpty(SafePassword))
				{
					return string.Empty;
				}
				else
				{
					// SafePassword holds the encrypted form and is what gets serialized, since
					// Password itself is XmlIgnore.
					return Kernel.EncryptionService.DecryptBasic(SafePassword, EncryptionPassword);
				}
			}
			set
			{
				// don't allow null
				if (string.IsNullOrEmpty(value))
				{
					SafePassword = string.Empty;
					return;
				}
				// Every set re-encrypts with the fixed EncryptionPassword.
				SafePassword = Kernel.EncryptionService.EncryptBasic(value, EncryptionPassword);
			}
		}

		public bool PrivateVaultMode { get; set; }
		public string SafePassword { get; set; }

		public string Server
		{
			get
			{
				// A null or empty field falls back to DefaultServer, so the getter never returns
				// empty. The raw field stays empty, which ShouldSerializeServer relies on.
				if (string.IsNullOrEmpty(server))
				{
					return DefaultServer;
				}

				return server;
			}
			set { server = value; }
		}

		public override bool SupportBackup
		{
			get { return true; }
		}

		public override bool SupportMasterKey
		{
			get { return true; }
		}

		public override bool SupportOfflineMode
		{
			get { return true; }
		}

		public override string TypeName
		{
			get { return "OnlineDriveSource"; }
		}

		[DefaultValue(false)]
		public bool UseDefaultDaldevelOnlineCredentials { get; set; }

		public string UserName
		{
			get { return userName; }
			set
			{
				userName = value;
				fullFileName = null;
			}
		}

		public IRDMOClient WebProxy
		{
			get
			{
				// Created lazily. DaldevelDriveFileUrl nulls the field after a SoapException so
				// that the next use builds a new client.
				if (webProxy == null)
					webProxy = new RDMOWebApiClient(this);

				return webProxy;
			}
		}

		private static string EncryptionPassword
		{
			get { return "ENCRYPTION_PASSWORD_PLACEHOLDER"; }
		}

		private static string SecondPassSalt
		{
			get { return "SALT_PLACEHOLDER"; }
		}

		private List<Connection> BatchConnections
		{
			get { return batchConnections; }
		}

		private DateTime DevolutionOnlineDriveFileDateTime
		{
			get;
			set;
		}

		/// <summary>
		/// Returns null when there is no network or before login. Otherwise it asks the proxy once
		/// for FileName's URL and caches the answer. A WebException is logged and gives null; a
		/// SoapException drops the proxy and is rethrown.
		/// </summary>
		private string DaldevelDriveFileUrl
		{
			get
			{
				// IsInternetConnected may show an error message when this is the selected data
				// source.
				if (IsInternetConnected() == false)
					return null;

				if (this.IsLogged == false)
					return null;

				if (!string.IsNullOrEmpty(daldevelDriveFileUrl))
					return daldevelDriveFileUrl;

				try
				{
					daldevelDriveFileUrl = this.WebProxy.GetDriveConnectionsFileUrl(this.FileName);

					return daldevelDriveFileUrl;
				}
				catch (System.Net.WebException ex)
				{
					LogManager.LogSilentError(ex);
				}
				catch (SoapException ex)
				{
					LogManager.LogSilentError(ex);
					webProxy = null;
					autoRefreshEnable = false;
					throw;
				}

				return null;
			}
		}

		public static string GetPortalForgotPasswordUrl(string server)
		{
			return GetPortalUrl(server, "password/recover/");
		}

		public static string GetPortalNewAccountUrl(string server)
		{
			return GetPortalUrl(server, "login");
		}

		public static string GetPortalUrl(string server)
		{
			return GetPortalUrl(server, string.Empty);
		}

		/// <summary>
		/// Example: a null or empty server becomes DefaultServer. The server is then made to end
		/// with RemoteDesktopSlash, and "login" is appended for the new-account page.
		/// </summary>
		private static string GetPortalUrl(string server, string path)
		{
			if (string.IsNullOrEmpty(server))
			{
				server = DaldevelOnlineDriveConnectionDataSource.DefaultServer;
			}

			return server.EnsureTraillingString(RemoteDesktopManager.AppConfig.Info.RemoteDesktopSlash) + path;
		}

		/// <summary>
		/// Copies this instance's settings into the argument, and only when it is of the same type.
		/// The password passes through its getter and setter, so it is decrypted and then encrypted
		/// again.
		/// </summary>
		public override void Assign(BaseConnectionDataSource dataSource)
		{
			base.Assign(dataSource);

			if (!(dataSource is DaldevelOnlineDriveConnectionDataSource devDataSource))
				return;
			
			devDataSource.UseDefaultDaldevelOnlineCredentials =
				UseDefaultDaldevelOnlineCredentials;

			devDataSource.UserName =
				UserName;

			devDataSource.Password =
				Password;

			devDataSource.FileName =
				FileName;
			
			devDataSource.AlwaysAskForPassword =
				AlwaysAskForPassword;
			// Server yields DefaultServer when unset, so the target gets it explicitly, and the
			// target's ShouldSerializeServer still returns false for it.
			devDataSource.Server = Server;
		}

		public override void BeforeUnselect()
		{
			// Stops polling before another data source is selected. The task clears driveWatchTask
			// itself once it sees the cancellation.
			if (tokenSource != null)
			{
				tokenSource.Cancel();
				tokenSource = null;
			}
			base.BeforeUnselect();
		}

		public override void BeginBatch()
		{
			// The list is loaded only when no batch is open. Loading may download the remote file.
			if (!this.IsInBatch)
			{
				var connections = GetConnections();
				BatchConnections.Clear();
				BatchConnections.AddRange(connections);
			}
			base.BeginBatch();
		}

		/// <summary>
		/// Outside a batch, this loads the current list (downloading it if it changed), removes the
		/// connection and writes the whole list back. Inside a batch, only BatchConnections changes
		/// and WriteConnections returns true. The result is the write outcome.
		/// </summary>
		public override bool DeleteConnection(Connection connection)
		{
			List<Connection> connections;
			if (this.IsInBatch)
			{
				connections = BatchConnections;
			}
			else
			{
				connections = new List<Connection>();
				var conns = this.GetConnections();
				if (!ArrayUtils.IsNullOrEmpty(conns))
					connections.AddRange(conns);
			}

			bool deleted = DoRemove(connections, connection);

			return this.WriteConnections(connections);
		}

		public override void Dispose()
		{
			// Cancelling ends the polling loop at its next one-second check.
			if (tokenSource != null)
			{
				tokenSource.Cancel();
				
			}
			base.Dispose();
		}

		public override void EndBatch()
		{
			// base.EndBatch runs first so IsInBatch reflects the closed batch. WriteConnections
			// would otherwise return without writing.
			base.EndBatch();
			if (!this.IsInBatch)
			{
				bool bRet = WriteConnections(BatchConnections);
			}
		}

		public override Connection[] GetConnections()
		{
			LogManager.LogDebug("Loading data source", DebugLevel.Warning);
			try
			{
				using (DebugStopwatchManager.Create("Daldevel Online Drive GetConnections()"))
				{
					// Refreshes the local copy when the remote file changed. If no URL is
					// available, the data source goes offline and the existing local copy is still
					// read.
					bool downloaded = CheckConnection();

					// FullFileName is null when no user is known, and File.Exists returns false
					// for null, which gives an empty array.
					if (!File.Exists(this.FullFileName))
					{
						return new Connection[0];
					}

					return ReadConnectionsFromCustomOfflineFile();
				}
			}
			finally
			{
				// Runs even when reading throws, so polling starts after the first load attempt.
				this.StartDataSourceAutoRefresh();
			}
		}

		public override Daldevel.RemoteDesktopManager.Business.DataSourceSettings GetDataSourceSettings()
		{
			// Fails before login when there is no network. A cancelled login prompt becomes
			// UserCancelConnectionException.
			if (IsInternetConnected() == false)
				throw new Exception(MsgResources.UnableToGetDataSourceSettsFromInsertedHostname);

			Login();

			if (WebProxy.UserCanceled)
			{
				throw new UserCancelConnectionException();
			}

			return base.GetDataSourceSettings();
		}

		/// <summary>
		/// Same flow as GetConnections, but returns the raw XML text, or an empty string when there
		/// is no local file.
		/// </summary>
		public string GetXmlConnections()
		{
			LogManager.LogDebug("Loading data source", DebugLevel.Warning);
			try
			{
				using (DebugStopwatchManager.Create("Daldevel Online Drive GetConnections()"))
				{
					CheckConnection();

					if (!File.Exists(this.FullFileName))
					{
						return string.Empty;
					}

					return GetXmlConnectionsFromCustomOfflnieFile();
				}
			}
			finally
			{
				this.StartDataSourceAutoRefresh();
			}
		}

		public override bool HasSessionChanged()
		{
			// In private vault mode the session is always reported as changed.
			if (PrivateVaultMode)
			{
				return true;
			}

			return base.HasSessionChanged();
		}

		/// <summary>
		/// Reads only the local copy, without contacting the server.
		/// </summary>
		public override IEnumerable<Connection> LoadConnectionsFromCustomOfflineFile()
		{
			using (DebugStopwatchManager.Create("DaldevelOnlineDriveConnectionDataSource LoadConnectionsFromCustomOfflineFile()"))
			{
				if (!File.Exists(FullFileName))
				{
					return new Connection[0];
				}

				return ReadConnectionsFromCustomOfflineFile();
			}
		}

		public override void Login()
		{
			if (IsLogged == true)
				return;

			// Resets the cancel flag that callers such as GetDataSourceSettings check after Login
			// returns.
			WebProxy.PrepareLogin();

			WebProxy.UserCanceled = false;

			var needPassword = true;

			if (IsLogged == false)
			{
				// Stored credentials may contain variables, which are expanded before use.
				var userName = VariableManager.ExpandVariables(this.UserName);
				var password = VariableManager.ExpandVariables(this.Password);

				// With shared credentials, the global RDMOManager session is logged in first and
				// prompts unless automatic sign-in is on. Its user and password are then used. If
				// that login fails, the attempt is marked as cancelled and Login returns.
				if (this.UseDefaultDaldevelOnlineCredentials)
				{
					if (RDMOManager.IsLogged == false)
					{
						if (RDMOManager.Login(!OptionManager.Options.RDMOAutomaticSignIn, false) == false)
						{
							WebProxy.UserCanceled = true;
							return;
						}
					}

					userName = RDMOManager.LoggedUserName;
					password = RDMOManager.LoggedPassword;
				}

				this.rdmoLoginInfo = null;

				// A silent login with the stored password is tried first, unless
				// AlwaysAskForPassword is set. Success or GracePeriodActive skips the prompt.
				if (this.AlwaysAskForPassword == false && string.IsNullOrEmpty(password) == false)
				{
					rdmoLoginInfo = WebProxy.Login(userName, password, null);

					if (rdmoLoginInfo != null && (rdmoLoginInfo.Result == RDMOLoginResult.Success || 
					    rdmoLoginInfo.Result == RDMOLoginResult.GracePeriodActive))
					{
						needPassword = false;
					}
				}

				if (needPassword || this.AlwaysAskForPassword)
				{
					// Password fallback order: the shared session password for the same user, then
					// the last successful password, then the login dialog. The dialog can replace
					// the user name with the returned email.
					if (RDMOManager.LoggedUserName == this.UserName && RDMOManager.IsLogged && UseDefaultDaldevelOnlineCredentials)
					{
						password = RDMOManager.LoggedPassword;
					}
					else if (previousPassword != null)
					{
						password = previousPassword.FromSecureString();
					}
					else
					{
						var canceled = false;
						var result = UIService.ShowRDMOLogin(this.userName, AlwaysAskForPassword ? string.Empty : password, false);
						if (result.Canceled)
						{
							WebProxy.UserCanceled = true;
							canceled = true;
						}
						else
						{
							password = result.Password;
							this.userName = result.Email;
						}

						if (canceled)
							return;
					}
				}

				// With AlwaysAskForPassword set, the silent attempt is skipped, so needPassword
				// stays true and this login always runs.
				if (needPassword)
				{
					rdmoLoginInfo = WebProxy.Login(this.userName, password, null);
				}

				RDMOManager.ProcessMessages(rdmoLoginInfo);

				// A null result returns with IsLogged unchanged.
				if (rdmoLoginInfo == null)
					return;

				switch (rdmoLoginInfo.Result)
				{
					case RDMOLoginResult.Success:
					case RDMOLoginResult.GracePeriodActive:
					{
						// The header is persisted for later calls. UserName is replaced by the
						// proxy's LastUserName, which also clears the cached local path.
						WebProxy.PersistHeader(this.rdmoLoginInfo);
						this.IsLogged = true;

						this.previousPassword = password.ToSecureString();
						this.UserName = WebProxy.LastUserName;
						
						if (rdmoLoginInfo.Result == RDMOLoginResult.GracePeriodActive)
						{
							UIService.ShowMessage(MsgResources.YourRemoteDesktopManagerOnlineSubscriptionIsExpiredYouAreInGracePeriod);
						}

						break;
					}

					// Each remaining result shows a message and throws
					// UserCancelConnectionException, so callers see a cancellation rather than an
					// error. Unlisted results are treated as bad credentials.
					case RDMOLoginResult.AccountExpired:
						{
							UIService.ShowRDMOExpiredSubscriptionMessage(MsgResources.YourRemoteDesktopManagerOnlineDataSourceIsDisabled);
							throw new UserCancelConnectionException();
						}

					case RDMOLoginResult.InviteeAccountExpiredWithoutOffset:
						{
							UIService.ShowRDMOExpiredSubscriptionMessage(MsgResources.YourRemoteDesktopManagerOnlineDataSourceSubscriptionIsExpiredOnlyTheOwnerCanConnect);
							throw new UserCancelConnectionException();
						}

					case RDMOLoginResult.InvalidSubscription:
						IsLogged = false;
						UIService.ShowErrorMessage(MsgResources.TheCurrentDataSourceSubscriptionIsInvalid, false);
						throw new UserCancelConnectionException();

                    case RDMOLoginResult.TooManyUsers:
                        IsLogged = false;
                        UIService.ShowErrorMessage(MsgResources.TooManyUsersConfiguredForTheCurrentRemoteDesktopManagerOnlineSubscription, false);
                        throw new UserCancelConnectionException();

                    case RDMOLoginResult.UserDisabled:
						IsLogged = false;
						UIService.ShowErrorMessage(MsgResources.TheUserIsDisabled, false);
						throw new UserCancelConnectionException();

					case RDMOLoginResult.UserLocked:
						IsLogged = false;
						UIService.ShowErrorMessage(MsgResources.TheUserIsLocked, false);
						throw new UserCancelConnectionException();

					case RDMOLoginResult.UserNotFound:
						{
							UIService.ShowErrorMessage(MsgResources.TheUserIsNotFound, false);
							IsLogged = false;
							throw new UserCancelConnectionException();
						}

					case RDMOLoginResult.UserNotApproved:
						IsLogged = false;
						UIService.ShowErrorMessage(MsgResources.TheUserIsNotApproved, false);
						throw new UserCancelConnectionException();

					case RDMOLoginResult.SessionNotFound:
						IsLogged = false;
						UIService.ShowErrorMessage(MsgResources.InvalidOrDeletedDataSource, false);
						throw new UserCancelConnectionException();

					default:
						IsLogged = false;
						UIService.ShowErrorMessage(MsgResources.InvalidUserNameOrPasswordPleaseVerifyYourCredentials, false);
						throw new UserCancelConnectionException();
				}
			}
		}

		public override void Logoff(bool resetCredentials = true)
		{
			base.Logoff(resetCredentials);
			IsLogged = false;
		}

		public void ResetFileDateTime()
		{
			// Sets the timestamp that CheckConnection passes to the conditional download to one
			// tick after DateTime.MinValue.
			DevolutionOnlineDriveFileDateTime = new DateTime(1);
		}

		public override bool? RestoreConnections(Connection[] connections)
		{
			// Replaces both the remote and the local content with the given array. Inside a batch,
			// the write is skipped and true is returned.
			List<Connection> newConnections = new List<Connection>(connections);
			return WriteConnections(newConnections);
		}

		public override bool? SaveConnection(Connection connection)
		{
			using(DebugStopwatchManager.Create("DaldevelOnLineConnectionDataSource Save"))
			{
				try
				{
					return SaveConnectionPirvate(connection);
				}
				catch (IOException)
				{
					// On an IOException the user may retry once after one second. A second
					// failure, or a No answer, propagates the exception.
					if (UIService.ShowYesNoQuestionMessage(MsgResources.UnableToSaveLockedByAnotherProcess) ==
					    DialogResult.Yes)
					{
						UIService.Sleep(1000);
						return SaveConnectionPirvate(connection);
					}
					throw;
				}
			}
		}

		public override void SetDefaultSettings()
		{
			base.SetDefaultSettings();
			// Fills in only the fields that are still empty.
			if (string.IsNullOrEmpty(Name))
				Name = UIResources.lblDaldevelOnlineDrive;
			if (string.IsNullOrEmpty(FileName))
				FileName = "connections.xml";
		}

		public bool ShouldSerializeServer()
		{
			// The server is written only when a non-default one was set.
			if (string.IsNullOrEmpty(server))
				return false;

			return this.Server != DefaultServer;
		}

		public void StartDataSourceAutoRefresh()
		{
			if (driveWatchTask == null)
			{
				StartNewAutoRefresh();
			}
		}

		public void StopDataSourceAutoRefresh()
		{
			if (tokenSource != null)
			{
				tokenSource.Cancel();
				tokenSource = null;
			}
		}

		protected virtual bool IsInternetConnected()
		{
			if (!PingManager.HasActiveInternetConnection)
			{
				// The message is shown only while online and when this is the selected data
				// source; offline sources fail quietly.
				if (!IsOffline)
				{
					var selectedDataSource = DataSourceManager.DataSourceID;
					if (selectedDataSource == ID.ToString())
					{
						UIService.ShowErrorMessage(string.Format(MsgResources.XUnableToDetectTheInternet, this.Name), false);
					}
				}
				return false;
			}

			return true;
		}

		protected override void OfflineChanged()
		{
			// Going offline stops polling; going online starts a fresh loop, which cancels any
			// previous one.
			if (IsOffline)
			{
				if (tokenSource != null)
				{
					tokenSource.Cancel();
					tokenSource = null;
				}
				UIService.RefreshNavigationToolbar();
			}
			else
			{
				StartNewAutoRefresh();
			}
		}

		protected override string SecondPassDecrypt(string value)
		{
			// Null or empty values pass through unchanged in both directions.
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			return Kernel.EncryptionService.DecryptWithSalt(value, SecondPassSalt, Guid.Empty.ToString());
		}

		protected override string SecondPassEncrypt(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			return Kernel.EncryptionService.EncryptWithSalt(value, SecondPassSalt, Guid.Empty.ToString());
		}

		private bool? SaveConnectionPirvate(Connection connection)
		{
			LogManager.LogDebug("Warning, SaveConnectionPirvate started. Should be non blocking. Contact DDM dev.", DebugLevel.Warning);
			List<Connection> connections;
			if (this.IsInBatch)
			{
				connections = BatchConnections;
			}
			else
			{
				connections = this.GetConnections().ToList();
			}

			// Removing first and then adding makes a save replace an existing copy of the
			// connection instead of duplicating it.
			DoRemove(connections, connection);
			DoAdd(connections, connection);
			return WriteConnections(connections);
		}

		private Connection[] ReadConnectionsFromCustomOfflineFile()
		{
			string xml;
			// Only the file read is under the lock; parsing happens outside it.
			lock (this.fileWriteLock)
				xml = this.GetXmlConnectionsFromCustomOfflnieFile();
			return this.ReadXml(xml);
		}

		private string GetXmlConnectionsFromCustomOfflnieFile()
		{
			return FileUtils.ReadAllText(FullFileName);
		}

		/// <summary>
		/// Returns true only when new content was downloaded and written locally; callers use that
		/// to decide whether to refresh the view.
		/// </summary>
		private bool CheckConnection(bool retryOnForbidden = true)
		{
			// No URL (offline, not logged in, or a failed lookup) puts the data source offline and
			// stops polling.
			if (string.IsNullOrEmpty(DaldevelDriveFileUrl))
			{
				OfflineManager.GoOffline(this);
				if (tokenSource != null)
				{
					tokenSource.Cancel();
					tokenSource = null;
				}

				return false;
			}

			DateTime dateTimeFile = DevolutionOnlineDriveFileDateTime;
			// dateTimeFile is updated by reference, and the stored value takes it only when bytes
			// arrive.
			WebBrowserStreamBytesResult result = WebBrowserManager.ReadBytesFromWebIfModifiedSince(DaldevelDriveFileUrl,
				ref dateTimeFile);

			if (result == null)
			{
				daldevelDriveFileUrl = null;
				return false;
			}

			// A 403 drops the cached URL so that the single retry asks the proxy for a fresh one.
			// This call returns false either way.
			if ((int)result.HttpResponse.StatusCode == 403)
			{
				daldevelDriveFileUrl = null;
				if (retryOnForbidden) CheckConnection(false);
				return false;
			}

			// An empty byte array counts as unchanged, and the local file is left as it is.
			if (!ArrayUtils.IsNullOrEmpty(result.ByteArray))
			{
				DevolutionOnlineDriveFileDateTime = dateTimeFile;
				LogManager.LogDebug($"DevolutionOnline datsource has changed [TaskID:{Task.CurrentId}, DevolutionOnlineDriveFileDateTime:{dateTimeFile}] ", DebugLevel.Warning);

				// Also copies the timestamp onto this source's entry in the options list and saves
				// the options.
				var ddlDataSourceOptions = OptionManager.Options.DataSourceList.FirstOrDefault(ds => ds.ID == this.ID) as DaldevelOnlineDriveConnectionDataSource;
				if (ddlDataSourceOptions != null)
				{
					ddlDataSourceOptions.DevolutionOnlineDriveFileDateTime = dateTimeFile;
					OptionManager.SaveOptions(false);
				}

				lock (this.fileWriteLock)
				{
					File.WriteAllBytes(FullFileName, result.ByteArray);
				}

				return true;
			}

			return false;
		}

		private bool WriteConnections(List<Connection> connections)
		{
			// Inside a batch nothing is written; EndBatch writes the list later.
			if (this.IsInBatch)
				return true;

			string xml = WriteXml(connections.ToArray());

			if (string.IsNullOrEmpty(xml)) return false;

			// The upload comes first, and the local file is written only after the upload
			// succeeds. A failed upload leaves the local copy unchanged.
			if (WriteConnectionsOnline(xml) == false) return false;

			var directoryPath = Path.GetDirectoryName(FullFileName);

			if (!string.IsNullOrEmpty(directoryPath))
			{
				if (!Directory.Exists(directoryPath))
				{
					UIService.ShowErrorMessage(MsgResources.UnableToSaveTheFileDirectoryDoesNotExistCrLfCrLf + directoryPath, false);
					return false;
				}
			}

			// Up to five attempts (i from 4 down to 0), waiting one second after each IOException.
			// The failure on the last attempt is logged and rethrown.
			const int retryCount = 5;
			for (var i = retryCount - 1; i >= 0; --i)
			{
				try
				{
					lock (this.fileWriteLock)
					{
						File.WriteAllText(FullFileName, xml);
					}
				}
				catch (IOException ex)
				{
					System.Threading.Thread.Sleep(1000);
					
					if (i == 0)
					{
						Kernel.LogService.LogSilentError(ex);
						throw;
					}
					continue;
				}

			    break;
			}
			return true;
		}

		private string GetConnectionAsString(Connection[] connection)
		{
			return SerializationManager.SaveObjectToString(connection);
		}

		private void StartNewAutoRefresh()
		{
			if (tokenSource != null)
			{
				LogManager.LogDebug($"Cancelling the autorefresh with taskID {Task.CurrentId}", DebugLevel.Warning);
				tokenSource.Cancel();
			}

			tokenSource = new CancellationTokenSource();

			// Example: an interval of 20 gives 30, and 45 stays 45. On the free edition, both 20
			// and 45 become 60. An interval of 300 stays 300.
			var sleepInSecond = this.AutoRefreshInterval < 30 ? 30 : this.AutoRefreshInterval;
			sleepInSecond = InfoManager.Instance.IsFreeEdition && this.AutoRefreshInterval < 60 ? 60 : sleepInSecond;

			var token = tokenSource.Token;

			// Each pass checks for a new file, quits if another data source is selected, refreshes
			// when something was downloaded, then sleeps in one-second steps so that cancellation
			// is seen within about a second.
			driveWatchTask = Task.Factory.StartNew(() =>
			{
				LogManager.LogDebug(
					$"Starting the autorefresh for data source {this.Name} with taskID {Task.CurrentId}",
					DebugLevel.Warning);

				try
				{
					while (true)
					{
						bool downloaded = CheckConnection();

						if (DataSourceManager.DataSource != null && DataSourceManager.DataSource.ID != ID)
							return;

						if (downloaded)
						{
							RefreshDataSource();
						}

						for (int i = 0; i < sleepInSecond; i++)
						{
							if (token.IsCancellationRequested)
							{
								LogManager.LogDebug(
									$"User manually cancelled the autorefresh with taskID {Task.CurrentId}",
									DebugLevel.Warning);
								driveWatchTask = null;
								return;
							}

							System.Threading.Thread.Sleep(1000);
						}
					}
				}
				catch (Exception ex)
				{
					LogManager.LogDebug(
						$"An exception occured during the autorefresh, stopping the autorefresh with taskID {Task.CurrentId}",
						DebugLevel.Warning);
					// Any exception ends the loop. Clearing the URL makes the next check ask the
					// proxy again.
					daldevelDriveFileUrl = null;
					bool bRetry = LogManager.LogSilentError(ex);
				}
				
			}, token).ContinueWith(t =>
			{
				// The continuation restarts polling unless it was cancelled, another data source
				// is selected, or this one is offline.
				if (token.IsCancellationRequested)
				{
					driveWatchTask = null;
					return;
				}

				if (DataSourceManager.DataSource != null && DataSourceManager.DataSource.ID != ID)
				{
					driveWatchTask = null;
					return;
				}

				if (IsOffline)
				{
					LogManager.LogDebug(
						$"Can't restart the autorefresh cause the data source is offline with task id {Task.CurrentId}",
						DebugLevel.Warning);
					return;
				}

				LogManager.LogDebug(
					$"Starting a new autorefresh because the previous task was probably interrupted. taskID {Task.CurrentId}",
					DebugLevel.Warning);
				StartNewAutoRefresh();
				
			}, token);
		}

		private void RefreshDataSource()
		{
			LogManager.LogDebug($"Refreshing the data source for task id  {Task.CurrentId}", DebugLevel.Warning);

			// Only the data source held by ConnectionManager refreshes. Going online and redrawing
			// run on a new thread, off the polling task.
			if (ConnectionManager.DataSource != this)
				return;

			new Thread(() =>
			{
				OfflineManager.GoOnline();

				UIService.RefreshView(false);
			}).Start();
		}

		private bool WriteConnectionsOnline(string xml)
		{
			// Empty XML counts as success without an upload.
			if (string.IsNullOrEmpty(xml))
				return true;

			try
			{
				// DaldevelDriveFileUrl may call the proxy here to resolve the URL.
				WebBrowserManager.SaveFileStreamToWeb(DaldevelDriveFileUrl, xml);
				return true;
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				// On failure the data source goes offline, and false makes WriteConnections skip
				// the local write.
				OfflineManager.GoOffline(this);
				return false;
			}
		}
	}
}
