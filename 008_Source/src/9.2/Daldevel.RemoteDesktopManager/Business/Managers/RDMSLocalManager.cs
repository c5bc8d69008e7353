/*
 * Exposes the security, repository and audit-log operations of one server instance through an SQL
 * Server data source that is bound to that instance's connection string. Each capability flag
 * comes from one of three places: a constant, an authentication switch on the instance, or a
 * comparison of the instance's version string against a per-feature minimum version. Most
 * operations pass straight through to the data source's Security or Log sub-source. The
 * constructor must run first so the data source uses the instance's connection and routes security
 * calls back to this manager. Dispose releases the data source.
 */
using System;
using System.Data;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public class RDMSLocalManager : IRDMSLocalManager
	{
		/// <summary>
		/// Created with the manager and owned by it; the constructor configures it, and Dispose
		/// releases it and sets it to null.
		/// </summary>
		private SQLServerConnectionDataSource _sqlDataSources = new SQLServerConnectionDataSource();

		/// <summary>
		/// Set once by the constructor; every authentication-based flag and every version check
		/// reads it.
		/// </summary>
		public RDMSServerInstanceBase Instance { get; private set; }
		public bool IsActiveDirectoryRoleSupported { get { return this.Instance.AuthenticationWithDomain; } }
		/// <summary>
		/// These feature flags return false when the instance reports no version, because
		/// IsVersionSupportedByFeature falls back to its default of false.
		/// </summary>
		public bool IsAzureMFASupported { get { return this.IsVersionSupportedByFeature(Strings.azure_mfa_version_support, false); } }
		/// <summary>
		/// These capabilities are fixed for this manager and do not depend on the instance.
		/// </summary>
		public bool IsCreateDatabaseLoginSupported { get { return true; } }
		public bool IsCustomRoleSupported { get { return false; } }
		public bool IsDataSourceExpired { get { return false; } }
		public bool IsDisableUserSupported { get { return true; } }
		public bool IsFixSqlLoginSupported { get { return true; } }
		public bool IsGetRepositoryNameSupported { get { return true; } }
		public bool IsLoginEmailAllowed { get { return this.Instance.AllowLoginEmail; } }
		/// <summary>
		/// A negative MaxUserCount means there is no limit, so the user count is never queried.
		/// Otherwise each read counts users in the database. For example, a limit of 10 with 10
		/// users gives true, and a limit of 0 always gives true.
		/// </summary>
		public bool IsMaximumUserReached
		{
			get
			{
				if (this.Instance.MaxUserCount < 0)
				{
					return false;
				}
				return GetUserCount() >= this.Instance.MaxUserCount;
			}
		}
		public bool IsRadiusSupported { get { return this.IsVersionSupportedByFeature(Strings.radius_version_support, false); } }
		public bool IsRepositorySupported { get { return this.IsVersionSupportedByFeature(Strings.repositories_version_support, false); } }
		/// <summary>
		/// Reset is allowed when either membership or database authentication is enabled on the
		/// instance.
		/// </summary>
		public bool IsResetPasswordAllowed
		{
			get
			{
				if (!this.Instance.AuthenticationWithMembership)
				{
					return this.Instance.AuthenticationWithDatabase;
				}
				return true;
			}
		}
		public bool IsRoleSupported { get { return this.Instance.AuthenticationWithDomain; } }
		public bool IsSecurityHistorySupported { get { return this.IsVersionSupportedByFeature(Strings.user_profile_version_support, false); } }
		public bool IsSQLWindowsAuthenticationSupported { get { return false; } }
		public bool IsTwilioSupported { get { return this.IsVersionSupportedByFeature(Strings.twilio_version_support, false); } }
		/// <summary>
		/// Unlike the other version-gated flags, this one defaults to true when the version is
		/// unknown, so two-factor stays available on instances that report no version.
		/// </summary>
		public bool IsTwoFactorSupported { get { return this.IsVersionSupportedByFeature(Strings.twofactor_version_support, true); } }
		public bool IsUnlockUsersSupported { get { return this.IsVersionSupportedByFeature(Strings.unlock_version_support, false); } }
		/// <summary>
		/// Tied to the same version gate as the user profile, so both flags always change together.
		/// </summary>
		public bool IsUserProfilePhoneNumbersSupported { get { return this.IsUserProfileSupported; } }
		public bool IsUserProfileSupported { get { return this.IsVersionSupportedByFeature(Strings.user_profile_version_support, false); } }
		public bool IsUserRenameSupported { get { return this.IsVersionSupportedByFeature(Strings.user_profile_version_support, false); } }
		public bool IsVascoSupported { get { return this.IsVersionSupportedByFeature(Strings.vasco_version_support, false); } }
		/// <summary>
		/// True when either domain or local-machine authentication is enabled.
		/// </summary>
		public bool IsWindowsAuthenticationSupported
		{
			get
			{
				if (!this.Instance.AuthenticationWithDomain)
				{
					return this.Instance.AuthenticationWithLocalMachine;
				}
				return true;
			}
		}
		
		public DataSourceType DataSourceType { get { return this._sqlDataSources.DataSourceType; } }
		/// <summary>
		/// Reads the settings from the data source on every access; when no settings are returned,
		/// it falls back to None.
		/// </summary>
		public TwoFactorAuthenticationType DefaultTwoFactorAuthentication
		{
			get
			{
				DataSourceSettings settings = GetDataSourceSettings();
				if (settings == null)
				{
					return TwoFactorAuthenticationType.None;
				}
				return settings.DefaultTwoFactorAuthentication;
			}
		}
		
		/// <summary>
		/// Order matters: the data source must receive the instance's connection string and RDMS
		/// mode before any operation reaches the database. The security manager override lets the
		/// data source call back into this manager.
		/// </summary>
		public RDMSLocalManager(RDMSServerInstanceBase instance)
		{
			this.Instance = instance;
			this._sqlDataSources.ForceConnectionString = instance.ConnectionString;
			this._sqlDataSources.IsRDMSMode = true;
			this._sqlDataSources.SetSecurityManagerOverride(this);
		}
		
		public bool DeleteGroupInfo(Guid groupInfoID)
		{
			return this._sqlDataSources.Security.DeleteGroupInfo(groupInfoID);
		}

		public bool DeleteRepository(Guid repositoryID, Guid? newRepositoryID)
		{
			return this._sqlDataSources.Security.DeleteRepository(repositoryID, newRepositoryID);
		}

		public bool DeleteRole(RoleEntity role)
		{
			return this._sqlDataSources.Security.DeleteRole(role);
		}

		public bool DeleteUser(UserEntity user)
		{
			return this._sqlDataSources.Security.DeleteUser(user);
		}

		/// <summary>
		/// Nulling the field makes a second Dispose call a no-op.
		/// </summary>
		public void Dispose()
		{
			if (this._sqlDataSources != null)
			{
				this._sqlDataSources.Dispose();
				this._sqlDataSources = null;
			}
		}

		public bool FixSqlLogin(UserEntity user)
		{
			return this._sqlDataSources.Security.FixSqlLogin(user);
		}

		public DataTable GetAllGroupInfos()
		{
			return this._sqlDataSources.Security.GetGroupInfos();
		}

		public RepositoryEntity[] GetAllRepositories()
		{
			return this._sqlDataSources.Security.GetRepositories(true);
		}

		public RoleEntity[] GetAllRoles()
		{
			return this._sqlDataSources.Security.GetRoles();
		}

		public UserEntity[] GetAllUsers(bool useCache = true)
		{
			return this._sqlDataSources.Security.GetUsers();
		}

		public DataSourceSettings GetDataSourceSettings()
		{
			return this._sqlDataSources.GetDataSourceSettings();
		}

		public RepositoryEntity[] GetRepositories(bool includeDefault = false)
		{
			return this._sqlDataSources.Security.GetRepositories(includeDefault);
		}

		public LogMessageEntity[] GetServerLogs(LogServerFilter filter)
		{
			return this._sqlDataSources.Log.GetServerLogs(filter);
		}

		public SubscriptionEntity[] GetSubscriptions(Guid userID)
		{
			return this._sqlDataSources.Security.GetSubscriptions(userID);
		}

		/// <summary>
		/// A record found for the user is flagged as configured before it is returned. When none is
		/// stored, the user gets a placeholder marked as not configured, with no authentication
		/// type and the Google Authenticator account name.
		/// </summary>
		public TwoFactorInfo GetTwoFactorInfo(Guid userInfoID)
		{
			TwoFactorInfo info = this._sqlDataSources.Security.GetTwoFactorInfo(userInfoID);
			if (info != null)
			{
				//loaded
				info.IsConfigured = true;
				return info;
			}
			return new TwoFactorInfo()
			{
				AccountName = GoogleAuthenticatorTwoFactorDescriptor.AccountName,
				AuthenticationType = TwoFactorAuthenticationType.None,
				IsConfigured = false
			};
		}

		public Guid[] GetUserGroupInfos(Guid userInfoID)
		{
			return this._sqlDataSources.Security.GetUserGroupInfos(userInfoID);
		}

		public string[] GetUsersLocked()
		{
			return this._sqlDataSources.Security.GetUsersLocked();
		}

		public bool IsRepositoryEmpty(Guid repositoryID)
		{
			return this._sqlDataSources.Security.IsRepositoryEmpty(repositoryID);
		}

		/// <summary>
		/// A null group is ignored. Otherwise an audit entry is written under
		/// DataSourceManager.DataSourceID with the group name as its subject; the edited and
		/// deleted variants follow the same pattern.
		/// </summary>
		public void LogGroupAdded(GroupInfoRow groupInfo)
		{
			if (groupInfo == null)
			{
				return;
			}
			LogAdministrationAuditInfo info = new LogAdministrationAuditInfo(DataSourceManager.DataSourceID, ConnectionLogMessage.LogGroupAdded, groupInfo.Name);
			this._sqlDataSources.Log.LogAdministrationAudit(info);
		}

		public void LogGroupDeleted(GroupInfoRow groupInfo)
		{
			if (groupInfo == null)
			{
				return;
			}
			LogAdministrationAuditInfo info = new LogAdministrationAuditInfo(DataSourceManager.DataSourceID, ConnectionLogMessage.LogGroupDeleted, groupInfo.Name);
			this._sqlDataSources.Log.LogAdministrationAudit(info);
		}

		public void LogGroupEdited(GroupInfoRow groupInfo)
		{
			if (groupInfo == null)
			{
				return;
			}
			LogAdministrationAuditInfo info = new LogAdministrationAuditInfo(DataSourceManager.DataSourceID, ConnectionLogMessage.LogGroupEdited, groupInfo.Name);
			this._sqlDataSources.Log.LogAdministrationAudit(info);
		}

		/// <summary>
		/// Repository audit entries go through LogRepositoryEntity, which supplies the null check
		/// and uses the repository name.
		/// </summary>
		public void LogRepositoryAdded(RepositoryEntity repository)
		{
			this.LogRepositoryEntity(repository, ConnectionLogMessage.LogRepositoryAdded);
		}

		public void LogRepositoryDeleted(RepositoryEntity repository)
		{
			this.LogRepositoryEntity(repository, ConnectionLogMessage.LogRepositoryDeleted);
		}

		public void LogRepositoryEdited(RepositoryEntity repository, ConnectionLogMessage logMessage)
		{
			this.LogRepositoryEntity(repository, ConnectionLogMessage.LogRepositoryEdited);
		}

		public void LogRepositoryEdited(RepositoryEntity repository)
		{
			this.LogRepositoryEdited(repository, ConnectionLogMessage.LogRepositoryAdded);
		}

		/// <summary>
		/// Role and user audit entries use the name from UserSecurity as their subject and skip
		/// null arguments.
		/// </summary>
		public void LogRoleAdded(RoleEntity role)
		{
			if (role == null)
			{
				return;
			}
			LogAdministrationAuditInfo info = new LogAdministrationAuditInfo(DataSourceManager.DataSourceID, ConnectionLogMessage.LogRoleAdded, role.UserSecurity.Name);
			this._sqlDataSources.Log.LogAdministrationAudit(info);
		}

		public void LogRoleDeleted(RoleEntity role)
		{
			if (role == null)
			{
				return;
			}
			LogAdministrationAuditInfo info = new LogAdministrationAuditInfo(DataSourceManager.DataSourceID, ConnectionLogMessage.LogRoleDeleted, role.UserSecurity.Name);
			this._sqlDataSources.Log.LogAdministrationAudit(info);
		}

		public void LogRoleEdited(RoleEntity role)
		{
			if (role == null)
			{
				return;
			}
			LogAdministrationAuditInfo info = new LogAdministrationAuditInfo(DataSourceManager.DataSourceID, ConnectionLogMessage.LogRoleEdited, role.UserSecurity.Name);
			this._sqlDataSources.Log.LogAdministrationAudit(info);
		}

		/// <summary>
		/// The optional details are passed through into the audit entry; the other user log methods
		/// write no details.
		/// </summary>
		public void LogUserAdded(UserEntity user, string details = null)
		{
			if (user == null)
			{
				return;
			}
			LogAdministrationAuditInfo info = new LogAdministrationAuditInfo(DataSourceManager.DataSourceID, ConnectionLogMessage.LogUserAdded, user.UserSecurity.Name, details);
			this._sqlDataSources.Log.LogAdministrationAudit(info);
		}

		public void LogUserDeleted(UserEntity user)
		{
			if (user == null)
			{
				return;
			}
			LogAdministrationAuditInfo info = new LogAdministrationAuditInfo(DataSourceManager.DataSourceID, ConnectionLogMessage.LogUserDeleted, user.UserSecurity.Name);
			this._sqlDataSources.Log.LogAdministrationAudit(info);
		}

		public void LogUserEdited(UserEntity user)
		{
			if (user == null)
			{
				return;
			}
			LogAdministrationAuditInfo info = new LogAdministrationAuditInfo(DataSourceManager.DataSourceID, ConnectionLogMessage.LogUserEdited, user.UserSecurity.Name);
			this._sqlDataSources.Log.LogAdministrationAudit(info);
		}

		public bool ResetPassword(UserEntity user, string newPassword)
		{
			return this._sqlDataSources.Security.ResetPassword(user, newPassword);
		}

		public SaveDataRowResult SaveGroupInfo(GroupInfoRow groupInfo)
		{
			return this._sqlDataSources.Security.SaveGroupInfo(groupInfo);
		}

		public SaveDataRowResult SaveRepository(RepositoryEntity repository)
		{
			return this._sqlDataSources.Security.SaveRepository(repository);
		}

		public SaveDataRowResult SaveRole(RoleEntity role, Guid[] userGroupInfos)
		{
			return this._sqlDataSources.Security.SaveRole(role, userGroupInfos);
		}

		public SaveInfoItem[] SaveSubscriptions(SubscriptionEntity[] subscriptions)
		{
			return this._sqlDataSources.Security.SaveSubscriptions(subscriptions);
		}

		/// <summary>
		/// The data source keys two-factor records by string, so the Guid is converted with the
		/// default ToString format.
		/// </summary>
		public bool SaveTwoFactorInfo(Guid userInfoID, TwoFactorInfo info)
		{
			return this._sqlDataSources.Security.SaveTwoFactorInfo(userInfoID.ToString(), info);
		}

		public SaveDataRowResult SaveUser(UserEntity user, bool editMode, string password, SecuritySubDataSource.SaveUserInfoCustomData customData, Guid[] userGroupInfos, SaveUserElement saveElement)
		{
			return this._sqlDataSources.Security.SaveUser(user, editMode, password, customData, userGroupInfos, saveElement);
		}

		public void SetResetTwoFactor(string userID, bool resetTwoFactor)
		{
			this._sqlDataSources.Security.SetResetTwoFactor(userID, resetTwoFactor);
		}

		/// <summary>
		/// Below the user-profile version, only SQL Server users can be created, whatever
		/// authentication switches the instance has.
		/// </summary>
		public ServerUserType[] SupportedServerUserTypes()
		{
			if (!this.IsVersionSupportedByFeature(Strings.user_profile_version_support))
			{
				return new ServerUserType[] { ServerUserType.SqlServer };
			}
			// The types are appended in a fixed order (Active Directory, Basic, Windows,
			// Database), one for each enabled authentication switch. The result can be empty if
			// none is enabled.
			List<ServerUserType> list = new List<ServerUserType>();
			if (this.Instance.AuthenticationWithDomain)
			{
				list.Add(ServerUserType.ActiveDirectory);
			}
			if (this.Instance.AuthenticationWithMembership)
			{
				list.Add(ServerUserType.Basic);
			}
			if (this.Instance.AuthenticationWithLocalMachine)
			{
				list.Add(ServerUserType.Windows);
			}
			if (this.Instance.AuthenticationWithDatabase)
			{
				list.Add(ServerUserType.Database);
			}
			return list.ToArray();
		}

		public SaveDataRowResult UnlockUser(string[] users)
		{
			return this._sqlDataSources.Security.UnlockUsers(users);
		}

		public SaveDataRowResult UnlockUsers(string[] users)
		{
			return this._sqlDataSources.Security.UnlockUsers(users);
		}

		public bool UpdateUserName(UserEntity user)
		{
			return this._sqlDataSources.Security.UpdateUserName(user);
		}

		/// <summary>
		/// A static check that does not use this instance or its data source.
		/// </summary>
		public bool ValidateUserName(string userName, bool isWindowsAuthentication, bool isNew)
		{
			return RDMSSecuritySubDataSource.Validate(userName, isWindowsAuthentication, isNew);
		}

		/// <summary>
		/// Queried fresh on every call; IsMaximumUserReached relies on this to compare against the
		/// current count.
		/// </summary>
		private int GetUserCount()
		{
			return this._sqlDataSources.Security.GetUserCount();
		}

		/// <summary>
		/// Shared body for the repository log methods. A null repository writes nothing, and the
		/// caller's message selects the kind of entry.
		/// </summary>
		private void LogRepositoryEntity(RepositoryEntity repository, ConnectionLogMessage logMessage)
		{
			if (repository == null)
			{
				return;
			}
			LogAdministrationAuditInfo info = new LogAdministrationAuditInfo(DataSourceManager.DataSourceID, logMessage, repository.Name);
			this._sqlDataSources.Log.LogAdministrationAudit(info);
		}

		/// <summary>
		/// Compares dotted version strings as System.Version values. A missing feature version or a
		/// missing instance version returns the caller's default instead.
		/// </summary>
		private bool IsVersionSupportedByFeature(string version, bool defaultVersionValue = false)
		{
			if (string.IsNullOrEmpty(version))
			{
				return defaultVersionValue;
			}
			if (string.IsNullOrEmpty(this.Instance.Version))
			{
				return defaultVersionValue;
			}
			// The comparison is component by component, so an instance at 2.1 meets a feature
			// minimum of 2.0, but 2.0 does not meet 2.0.0 because an absent component ranks lower.
			// Version strings that cannot be parsed make the constructor throw.
			return new Version(this.Instance.Version) >= new Version(version);
		}
	}
}
