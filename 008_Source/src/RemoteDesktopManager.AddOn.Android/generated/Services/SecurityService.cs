/*
 * Exposes the security rules and user administration calls of SecurityManager behind the
 * ISecurityService interface, so callers reach them through a service instance. The class keeps no
 * state of its own, and its properties are expression-bodied, so each read reflects
 * SecurityManager at the moment of the call. Most members pass their arguments through unchanged
 * and return the result as is. CurrentLoggedUserName is the exception: it reads the active data
 * source from ConnectionManager instead. GetUserGroupInfos also differs by adding a fixed extra
 * argument. The OfflineHash and OfflineUserName setters write straight into SecurityManager rather
 * than into this service.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Services
{
	public class SecurityService : ISecurityService
	{
		#region Properties

		public bool AllowAdd => SecurityManager.AllowAdd;

		public bool AllowDelete => SecurityManager.AllowDelete;

		public bool AllowDragAndDrop => SecurityManager.AllowDragAndDrop;

		public bool AllowEdit => SecurityManager.AllowEdit;

		public bool AllowOfflineMode => SecurityManager.AllowOfflineMode;

		public bool AllowRevealPassword => SecurityManager.AllowRevealPassword;

		public bool AllowSendKeyPassword => SecurityManager.AllowSendKeyPassword;

		public bool CanExport => SecurityManager.CanExport;

		public bool CanImport => SecurityManager.CanImport;

		public bool CanMove => SecurityManager.CanMove;

		public bool CanViewInformations => SecurityManager.CanViewInformations;

		/// <summary>
		/// With ConnectionManager.DataSource null this returns an empty string instead of
		/// dereferencing Security, so callers get "" rather than a NullReferenceException whenever
		/// no data source is set.
		/// </summary>
		public string CurrentLoggedUserName => ConnectionManager.DataSource == null ? string.Empty : ConnectionManager.DataSource.Security.CurrentLoggedUserName;

		public string CurrentWindowsUserName => SecurityManager.CurrentWindowsUserName;

		public CustomSecurity CustomSecurity => SecurityManager.CustomSecurity;

		public ISecurityManager DefaultManager => SecurityManager.DefaultManager;

		public bool IsActiveDirectoryRoleSupported => SecurityManager.IsActiveDirectoryRoleSupported;

		public bool IsAdministrator => SecurityManager.IsAdministrator;

		public bool IsChangePasswordAllowed => SecurityManager.IsChangePasswordAllowed;

		public bool IsCreateDatabaseLoginSupported => SecurityManager.IsCreateDatabaseLoginSupported;

		public bool IsCustomRoleSupported => SecurityManager.IsCustomRoleSupported;

		public bool IsDataSourceExpired => SecurityManager.IsDataSourceExpired;

		public bool IsDisableUserSupported => SecurityManager.IsDisableUserSupported;

		public bool IsFixSqlLoginSupported => SecurityManager.IsFixSqlLoginSupported;

		public bool IsLoginEmailSupported => SecurityManager.IsLoginEmailSupported;

		public bool IsMaximumUserReached => SecurityManager.IsMaximumUserReached;

		public bool IsReadOnly => SecurityManager.IsReadOnly;

		public bool IsResetPasswordAllowed => SecurityManager.IsResetPasswordAllowed;

		public bool IsRoleSupported => SecurityManager.IsRoleSupported;

		public bool IsSecurityHistorySupported => SecurityManager.IsSecurityHistorySupported;

		public bool IsSQLWindowsAuthenticationSupported => SecurityManager.IsSQLWindowsAuthenticationSupported;

		public bool IsTwoFactorSupported => SecurityManager.IsTwoFactorSupported;

		public bool IsUnlockUsersSupported => SecurityManager.IsUnlockUsersSupported;

		public bool IsUserProfilePhoneNumbersSupported => SecurityManager.IsUserProfilePhoneNumbersSupported;

		public bool IsUserProfileSupported => SecurityManager.IsUserProfileSupported;

		public bool IsUserRenameSupported => SecurityManager.IsUserRenameSupported;

		public bool IsWindowsAuthenticationSupported => SecurityManager.IsWindowsAuthenticationSupported;

		/// <summary>
		/// Both accessors go to SecurityManager, so an assigned value is stored there and not in
		/// this service; any other code reading SecurityManager.OfflineHash sees the same store.
		/// </summary>
		public string OfflineHash
		{
			get { return SecurityManager.OfflineHash; }
			set { SecurityManager.OfflineHash = value; }
		}

		/// <summary>
		/// Same write-through arrangement as OfflineHash: nothing is cached in this class.
		/// </summary>
		public string OfflineUserName
		{
			get { return SecurityManager.OfflineUserName; }
			set { SecurityManager.OfflineUserName = value; }
		}

		public bool RevealPasswordDisabled => SecurityManager.RevealPasswordDisabled;

		public SecuritySubDataSource SecurityDataSource => SecurityManager.SecurityDataSource;
		
		/// <summary>
		/// Fixed name identifying this service; the sibling services return their own strings, such
		/// as "System" and "SyncType".
		/// </summary>
		public string ServiceName => "Security";

		public Guid? UserInfoID => SecurityManager.UserInfoID;

		public string UserInfoIDValue => SecurityManager.UserInfoIDValue;

		#endregion

		#region Methods

		/// <summary>
		/// The single-connection checks return SecurityManager's CanSaveResult unchanged, while the
		/// InGroup variants judge by group name instead of by a Connection.
		/// </summary>
		public CanSaveResult CanAdd(Connection connection)
		{
			return SecurityManager.CanAdd(connection);
		}

		public CanSaveResult CanAddInGroup(string group)
		{
			return SecurityManager.CanAddInGroup(group);
		}

		public CanSaveResult CanDelete(Connection connection)
		{
			return SecurityManager.CanDelete(connection);
		}
		
		/// <summary>
		/// The array overload returns only a bool, unlike the single-connection CanDelete, which
		/// returns a CanSaveResult.
		/// </summary>
		public bool CanDelete(Connection[] connections)
		{
			return SecurityManager.CanDelete(connections);
		}

		public CanSaveResult CanDeleteInGroup(string group)
		{
			return SecurityManager.CanDeleteInGroup(group);
		}

		public CanSaveResult CanEdit(Connection connection)
		{
			return SecurityManager.CanEdit(connection);
		}

		public CanSaveResult CanEditInGroup(string group)
		{
			return SecurityManager.CanEditInGroup(group);
		}

		public bool CanViewPassword(Connection connection)
		{
			return SecurityManager.CanViewPassword(connection);
		}

		public bool ChangePassword(string oldPassword, string newPassword)
		{
			return SecurityManager.ChangePassword(oldPassword, newPassword);
		}

		/// <summary>
		/// EnableAdd passes isRoot on together with the connection; EnableDelete and EnableEdit
		/// take the connection alone.
		/// </summary>
		public bool EnableAdd(Connection connection, bool isRoot)
		{
			return SecurityManager.EnableAdd(connection, isRoot);
		}

		public bool EnableDelete(Connection connection)
		{
			return SecurityManager.EnableDelete(connection);
		}

		public bool EnableEdit(Connection connection)
		{
			return SecurityManager.EnableEdit(connection);
		}

		public bool FixSqlLogin(UserEntity user)
		{
			return SecurityManager.FixSqlLogin(user);
		}

		public UserEntity GetCurrentLoggedInUser()
		{
			return SecurityManager.GetCurrentLoggedInUser();
		}

		public string GetDeletePermissions(Connection connection)
		{
			return SecurityManager.GetDeletePermissions(connection);
		}

		public string GetEditPermissions(Connection connection)
		{
			return SecurityManager.GetEditPermissions(connection);
		}

		/// <summary>
		/// The two overloads take the security id as a string or as a Guid, and each passes the
		/// DataTable through to the matching SecurityManager overload.
		/// </summary>
		public string GetSecurityGroupName(string securityId, DataTable groupInfos)
		{
			return SecurityManager.GetSecurityGroupName(securityId, groupInfos);
		}

		public string GetSecurityGroupName(Guid securityId, DataTable groupInfos)
		{
			return SecurityManager.GetSecurityGroupName(securityId, groupInfos);
		}

		/// <summary>
		/// The separator defaults to a comma followed by a space and is forwarded as given, so a
		/// caller wanting another delimiter passes its own.
		/// </summary>
		public string GetSecurityGroupNames(Connection connection, string separator = ", ")
		{
			return SecurityManager.GetSecurityGroupNames(connection, separator);
		}

		public TwoFactorInfo GetTwoFactorInfo(Guid userInfoID)
		{
			return SecurityManager.GetTwoFactorInfo(userInfoID);
		}

		/// <summary>
		/// Always passes true as the second argument, so callers of this service cannot choose the
		/// other value of that flag.
		/// </summary>
		public Guid[] GetUserGroupInfos(Guid userInfoID)
		{
			return SecurityManager.GetUserGroupInfos(userInfoID, true);
		}

		public DataTable GetUserGroupInfosForAdministration()
		{
			return SecurityManager.GetUserGroupInfosForAdministration();
		}

		public string[] GetUsersLocked()
		{
			return SecurityManager.GetUsersLocked();
		}

		public string GetViewPermissions(Connection connection)
		{
			return SecurityManager.GetViewPermissions(connection);
		}

		public bool HasSecurityManagement()
		{
			return SecurityManager.HasSecurityManagement();
		}

		/// <summary>
		/// The administrator flag and deny list come from the caller rather than from this
		/// service's IsAdministrator property, so the check can be made for values other than the
		/// current user's.
		/// </summary>
		public bool IsDenied(string securityGroup, bool isAdministrator, IEnumerable<string> denyList)
		{
			return SecurityManager.IsDenied(securityGroup, isAdministrator, denyList);
		}

		public bool ResetPassword(UserEntity user, string newPassword)
		{
			return SecurityManager.ResetPassword(user, newPassword);
		}

		public bool SaveTwoFactorInfo(string userSecurityEntityID, TwoFactorInfo twoFactorInfo)
		{
			return SecurityManager.SaveTwoFactorInfo(userSecurityEntityID, twoFactorInfo);
		}

		/// <summary>
		/// The only method here with no result; it forwards the user id and flag as given.
		/// </summary>
		public void SetResetTwoFactor(string userID, bool resetTwoFactor)
		{
			SecurityManager.SetResetTwoFactor(userID, resetTwoFactor);
		}

		public ServerUserType[] SupportedServerUserTypes()
		{
			return SecurityManager.SupportedServerUserTypes();
		}

		/// <summary>
		/// Takes user names as a string array, the same shape GetUsersLocked returns, and reports
		/// through a SaveDataRowResult instead of a bool.
		/// </summary>
		public SaveDataRowResult UnlockUsers(string[] users)
		{
			return SecurityManager.UnlockUsers(users);
		}

		public bool UpdateUserName(UserEntity user)
		{
			return SecurityManager.UpdateUserName(user);
		}

		public bool UserHasAccess(UserEntity user, UserHasAccessMode hasAccessMode)
		{
			return SecurityManager.UserHasAccess(user, hasAccessMode);
		}

		public bool ValidateUserName(string userName, bool isWindowsAuthentication, bool isNew)
		{
			return SecurityManager.ValidateUserName(userName, isWindowsAuthentication, isNew);
		}

		#endregion
	}
}
