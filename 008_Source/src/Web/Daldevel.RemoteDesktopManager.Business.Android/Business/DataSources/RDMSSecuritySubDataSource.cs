/*
 * Adapts the security layer to a remote server client reached through the parent
 * RDMSConnectionDataSource. Nearly every operation forwards to DataSource.Client and turns the
 * returned SaveResult into a bool or a SaveDataRowResult. Feature flags are either constants or
 * derived from the server's ServerInfo, mostly from its database version. The instance holds three
 * pieces of state: a five-second cache of supported server user types, a per-user two-factor cache
 * that lives until reset, and a flag that stops asking the server for the overrides hash after one
 * failure. Offline checks guard password changes and the administrator flags. Offline password
 * validation compares a hash stored in SecurityInfo and may prompt the user up to three times.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Principal;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSSecuritySubDataSource : SecuritySubDataSource
    {
        #region Fields
        /// <summary>
        /// Last server answer for SupportedServerUserTypes. It is null until the first call and is
        /// reused for 5000 ms, measured against the next field.
        /// </summary>
        private ServerUserType[] _supportedServerUserTypes;
        /// <summary>
        /// UTC time at which _supportedServerUserTypes was last fetched from the server.
        /// </summary>
        private DateTime _supportedServerUserTypesLastUpdateTime;
        /// <summary>
        /// Two-factor info keyed by the user ID string, compared case-insensitively so upper- and
        /// lower-case Guid text hit the same entry. A null returned by the server is stored and
        /// returned on later calls. Entries leave only through ResetCachedUserTwoFactorInfo.
        /// </summary>
        private readonly Dictionary<string, TwoFactorInfo> _cachedTwoFactor = new Dictionary<string, TwoFactorInfo>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Starts true. The first exception from the server hash call sets it to false for the life
        /// of this instance, so later calls go straight to the base implementation.
        /// </summary>
        private bool _allowGetOverridesHash = true;
        #endregion

        #region Constructors
        public RDMSSecuritySubDataSource()
        {
        }
        #endregion

        #region Properties
        public override string ConnectionProtocol
        {
            get
            {
                try
                {
                    var uri = new Uri(this.DataSource.Server);
                    return uri.Scheme.ToUpper();
                }
                catch
                {
                }

                return string.Empty;
            }
        }

        public override string CurrentLoggedUserName => this.DataSource.LoggedUserName;

        /// <summary>
        /// Null-safe at each step. It is true only when the server info reports a non-empty domain
        /// name.
        /// </summary>
        public override bool IsActiveDirectoryRoleSupported => this.DataSource != null && this.DataSource.ServerInfo != null && !string.IsNullOrEmpty(this.DataSource.ServerInfo.DomainName);

        public override bool IsAdministratorChangePasswordAllowed
        {
            get
            {
                // Goes through the five-second cache, so repeated reads of this property do not
                // each reach the server.
                var serverUserTypes = this.SupportedServerUserTypes();

                return serverUserTypes.Contains(ServerUserType.Windows) || serverUserTypes.Contains(ServerUserType.Password);
            }
        }

        /// <summary>
        /// Checks run in order: offline state, the global setting, presence of a logged-in user,
        /// then the user type. Only Password-type users are further restricted; every other type is
        /// allowed.
        /// </summary>
        public override bool IsChangePasswordAllowed
        {
            get
            {
                if (OfflineManager.IsOffline)
                    return false;

                if (!SecurityManager.IsChangePasswordAllowed)
                    return false;

                var user = GetUser();
                if (user == null)
                    return false;

                if (user.UserSecurity.ServerUserType == ServerUserType.Password)
                    return (user.UserSecurity.Name.ToLower() != SecuritySubDataSource.FirstAdminUser.ToLower());

                return true;
            }
        }

        public override bool IsConnectionUserOverrideSupported => true;

        public override bool IsContentEncryptionSupported => true;

        public override bool IsCreateDatabaseLoginSupported => true;

        public override bool IsCustomRoleSupported => true;

        /// <summary>
        /// Same rule as IsSystemAdministrator: false while offline or without a user, otherwise the
        /// IsOwner flag of the current user's account.
        /// </summary>
        public override bool IsDatabaseAdministrator
        {
            get
            {
                if (OfflineManager.IsOffline)
                    return false;

                var user = GetUser();
                if (user == null)
                    return false;

                return user.UserAccount.IsOwner;
            }
        }

        public override bool IsDisableUserSupported => true;

        public override bool IsEditMyAccountInfoSupported => true;

        public override bool IsEmailNotificationSupported => true;

        public override bool IsForcePublicIPValidationSupported => true;

        public override bool IsGetRepositoryNameSupported => true;

        /// <summary>
        /// Thresholds by server database version: 333 for HasAccess, 337 for repository
        /// notification and switching, 341 for repository transfer. These read ServerInfo without a
        /// null check.
        /// </summary>
        public override bool IsHasAccessSupported => this.DataSource.ServerInfo.DatabaseVersion >= 333;

        public override bool IsLoginEmailSupported => this.DataSource.ServerInfo.LoginEmailEnabled;

        public override bool IsOfflinePasswordValidationSupported => true;

        /// <summary>
        /// Available while offline, or online once login info has been obtained.
        /// </summary>
        public override bool IsPrivateVaultDatabaseSupported => OfflineManager.IsOffline || this.DataSource.LoginInfo != null;

        public override bool IsRepositoryNotificationSupported => this.DataSource.ServerInfo.DatabaseVersion >= 337;

        public override bool IsRepositorySupported => true;

        public override bool IsRepositorySwitchSupported => this.DataSource.ServerInfo.DatabaseVersion >= 337;

        public override bool IsSecurityHistorySupported => true;

        public override bool IsSupported => true;

        public override bool IsSystemAdministrator
        {
            get
            {
                if (OfflineManager.IsOffline)
                    return false;

                var user = GetUser();
                if (user == null)
                    return false;

                return user.UserAccount.IsOwner;
            }
        }

        public override bool IsTransferRepositorySupported => this.DataSource.ServerInfo.DatabaseVersion >= 341;

        public override bool IsTwoFactorServerSideSupported => true;

        public override bool IsTwoFactorSupported => true;

        public override bool IsUnlockUsersSupported => true;

        /// <summary>
        /// Follows IsUserProfileSupported. While that returns true, GetRoles and GetUsers use the
        /// profile-aware client calls.
        /// </summary>
        public override bool IsUserAccountSupported => this.IsUserProfileSupported;

        public override bool IsUserEmailInviteSupported => true;

        public override bool IsUserLicenceTypeModeSupported => this.DataSource.ServerInfo.SupportsUserLicenceTypeMode;

        public override bool IsUserMustChangePasswordAtNextLogonSupported => true;

        public override bool IsUserProfileJobTitleSupported => true;

        public override bool IsUserProfileSupported => true;

        public override bool IsUserRenameSupported => true;

        public override bool IsUserRoleSupported => true;

        public override bool IsWindowsAuthenticationSupported => true;

        /// <summary>
        /// Parent cast with "as", so the result is null when the parent is another type. Only
        /// ConnectionProtocol, IsActiveDirectoryRoleSupported, the old-password ChangePassword,
        /// GetUser and SetCachedUserOverrides guard against that.
        /// </summary>
        protected RDMSConnectionDataSource DataSource => this.Parent as RDMSConnectionDataSource;
        #endregion

        #region Methods
        
        /// <summary>
        /// Static rule reused by ValidateUserName. A null or empty name is rejected without a
        /// message. A new name containing a backslash without integrated security shows an error,
        /// e.g. "CORP\jdoe" for a new password user gives false. Existing users and
        /// integrated-security names with a backslash pass.
        /// </summary>
        public static bool Validate(string userName, bool integratedSecurity, bool isNew)
        {
            if (string.IsNullOrEmpty(userName))
                return false;

            if (!integratedSecurity && userName.Contains("\\") && isNew)
            {
                UIService.ShowErrorMessage(MsgResources.TheUserNameIsInvalidUseTheWindowsAuthentication, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Changes the password by a change-password ID instead of the old password, so no
        /// old-password check runs. Returns false offline without calling the server.
        /// </summary>
        public bool ChangePassword(Guid changePasswordID, string newPassword)
        {
            if (OfflineManager.IsOffline)
                return false;

            // Only SaveResult.Saved counts as success. Any other result leaves the cached and
            // stored passwords untouched.
            var result = this.DataSource.Client.ChangePassword(changePasswordID, newPassword).Result == SaveResult.Saved;

            if (result)
            {
                // The loop only finds registered entries whose ID matches the parent's. The update
                // always targets this.Parent, once per match.
                foreach (var dataSource in DataSourceManager.DataSources)
                {
                    // We must force the change password into cache.
                    if (dataSource.ID == this.Parent.ID)
                    {
                        var rdms = this.Parent as RDMSConnectionDataSource;
                        if (rdms != null)
                        {
                            // The cache password is always updated. The stored Password is
                            // replaced only when the source does not prompt, so prompting sources
                            // keep asking the user.
                            rdms.SetCachePassword(newPassword);

                            //if we don't prompt the password we reset the connection handler
                            if (!rdms.PromptForPassword)
                            {
                                rdms.Password = newPassword;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Before any server call, the old password must pass the data source's local
        /// ValidateOldPassword. Unlike the ID overload, the cache password is set here only inside
        /// the no-prompt branch.
        /// </summary>
        public override bool ChangePassword(string oldPassword, string newPassword)
        {
            if (OfflineManager.IsOffline)
                return false;

            var dataSource = this.DataSource;
            if (dataSource == null || !dataSource.ValidateOldPassword(oldPassword))
                return false;

            var result = this.DataSource.Client.ChangePassword(oldPassword, newPassword).Result == SaveResult.Saved;

            if (result)
            {
                foreach (var currentDataSource in DataSourceManager.DataSources)
                {
                    // We must force the change password into cache.
                    if (currentDataSource.ID == this.Parent.ID)
                    {
                        var rdms = this.Parent as RDMSConnectionDataSource;
                        if (rdms != null)
                        {
                            //if we don't prompt the password we reset the connection handler
                            if (!rdms.PromptForPassword)
                            {
                                rdms.Password = newPassword;
                                rdms.SetCachePassword(newPassword);
                                //if we don't prompt the password we reset the connection handler
                                if (!rdms.PromptForPassword)
                                {
                                    rdms.Password = newPassword;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        public override bool DeleteGroupInfo(Guid groupInfoId)
        {
            // Each delete forwards one ID and reports true only on SaveResult.Saved.
            return this.DataSource.Client.DeleteGroupInfo(groupInfoId).Result == SaveResult.Saved;
        }

        public override bool DeleteGroupInfoHistory(int historyID)
        {
            return this.DataSource.Client.DeleteGroupInfoHistory(historyID).Result == SaveResult.Saved;
        }

        public override bool DeleteRepository(Guid repositoryId, Guid? newRepositoryID)
        {
            return this.DataSource.Client.DeleteRepository(repositoryId, newRepositoryID).Result == SaveResult.Saved;
        }

        public override bool DeleteRole(RoleEntity role)
        {
            // Roles are deleted by their UserAccount ID, while DeleteUser below uses the
            // UserSecurity ID.
            return this.DataSource.Client.DeleteRoleInfo(role.UserAccount.ID).Result == SaveResult.Saved;
        }

        public override bool DeleteUser(UserEntity user)
        {
            return this.DataSource.Client.DeleteUserInfo(user.UserSecurity.ID).Result == SaveResult.Saved;
        }

        public override bool DeleteUserInfoHistory(int historyID)
        {
            return this.DataSource.Client.DeleteUserInfoHistory(historyID).Result == SaveResult.Saved;
        }

        /// <summary>
        /// Asks the server for the overrides hash. Any exception disables later server requests and
        /// falls back to the base result.
        /// </summary>
        public override string GetConnectionOverridesHash()
        {
            if (!this._allowGetOverridesHash)
                return base.GetConnectionOverridesHash();

            try
            {
                return this.DataSource.Client.GetConnectionOverridesHash();
            }
            catch
            {
                this._allowGetOverridesHash = false;
                return base.GetConnectionOverridesHash();
            }
        }

        public override GroupInfoHistoryEntity[] GetGroupInfoHistories(Guid groupInfoID)
        {
            return this.DataSource.Client.GetGroupInfoHistories(groupInfoID);
        }

        public override string GetGroupInfoHistoryData(int historyID)
        {
            return this.DataSource.Client.GetGroupInfoHistoryData(historyID);
        }

        /// <summary>
        /// Merges groups linked directly to the user with groups reached through the user's roles.
        /// Duplicates are dropped by ID, direct groups stay first, and the result is converted to a
        /// DataTable.
        /// </summary>
        public override DataTable GetGroupInfos(Guid userInfoId)
        {
            var groupInfos = this.DataSource.Client.GetGroupInfosByUserInfoId(userInfoId);
            var roleGroupInfos = this.GetRoleGroupInfos(userInfoId);

            return RDMSBusinessHelper.ToDataTable(this.ToDistinc(groupInfos, roleGroupInfos));
        }

        public override DataTable GetGroupInfos()
        {
            return RDMSBusinessHelper.ToDataTable(this.DataSource.Client.GetGroupInfos());
        }

        public override string GetPrivateConnectionCacheID()
        {
            return this.DataSource.Client.GetPersonalConnectionCacheID();
        }

        public override string GetPrivateConnections()
        {
            return this.DataSource.Client.GetPersonalConnections();
        }

        /// <summary>
        /// Below database version 318 the server list lacks the default repository. With
        /// includeDefault, a synthetic entry with minimum dates and "Admin" names is appended. From
        /// 318 on, the default is filtered out unless requested, e.g. [Default, A] with
        /// includeDefault false gives [A].
        /// </summary>
        public override RepositoryEntity[] GetRepositories(bool includeDefault = false)
        {
            RepositoryEntity[] repositories = this.DataSource.Client.GetRepositories();

            // Since the new database, the "default" repository is just part of the last repositories.
            // The distinction here is to keep legacy code behavior
            if (this.DataSource.ServerInfo.DatabaseVersion < 318)
            {
                if (!includeDefault)
                    return repositories;

                var list = repositories.ToList();

                list.Add(new RepositoryEntity()
                    {
                        ID = ConnectionDefinitionManager.DefaultRepositoryID,
                        Name = UIResources.lblDefault,
                        CreationDate = DateTime.MinValue,
                        ModifiedDate = DateTime.MinValue,
                        ModifiedLoggedUserName = "Admin",
                        ModifiedUserName = "Admin",
                    }
                );

                return list.ToArray();
            }

            return includeDefault ? repositories : repositories.Where(x => x.ID != ConnectionDefinitionManager.DefaultRepositoryID).ToArray();
        }

        public override RepositoryEntity GetRepository(string repositoryID)
        {
            // Text that is not a Guid returns null without a server call.
            if (!StringUtils.IsGuid(repositoryID))
                return null;

            return this.DataSource.Client.GetRepository(new Guid(repositoryID));
        }

        public override string GetRepositoryName(Guid repositoryID)
        {
            return this.DataSource.Client.GetRepositoryName(repositoryID);
        }

        public override RoleEntity[] GetRoles()
        {
            // Fallback path: converts the older role info records into RoleEntity objects.
            if (!this.IsUserProfileSupported)
                return RDMSBusinessHelper.ToRoleEntities(this.DataSource.Client.GetRoleInfos());

            return this.DataSource.Client.GetRoles();
        }

        public override SubscriptionEntity[] GetSubscriptions(Guid userId)
        {
            return this.DataSource.Client.GetSubscriptions(userId);
        }

        /// <summary>
        /// Returns null when two-factor is unsupported. Otherwise it looks up the cache by the
        /// Guid's string form and fetches from the server on a miss.
        /// </summary>
        public override TwoFactorInfo GetTwoFactorInfo(Guid userInfoID)
        {
            if (!this.IsTwoFactorSupported)
                return null;

            var id = userInfoID.ToString();
            if (!_cachedTwoFactor.ContainsKey(id))
            {
                try
                {
                    var info = this.DataSource.Client.GetTwoFactorInfo(userInfoID.ToString());
                    this._cachedTwoFactor.Add(id, info);
                    return info;
                }
                catch
                {
                    // An exception is not cached, so the next call for the same user asks the
                    // server again.
                    return null;
                }
            }
            else
            {
                return _cachedTwoFactor[id];
            }
        }

        /// <summary>
        /// Null when there is no data source. When LoginInfo is null and TouchProxy returns true,
        /// it returns null at once; otherwise LoginInfo is checked again before use.
        /// </summary>
        public override UserEntity GetUser()
        {
            if (this.DataSource == null)
                return null;

            if (this.DataSource.LoginInfo == null)
            {
                if (this.DataSource.Client.TouchProxy())
                    return null;
            }

            if (this.DataSource.LoginInfo == null)
                return null;

            if (this.DataSource.LoginInfo.User != null)
                return (UserEntity)this.DataSource.LoginInfo.User.Clone();

            return null;
        }

        public override UserEntity GetUser(Guid userId)
        {
            return this.DataSource.Client.GetUser(userId);
        }

        public override Guid[] GetUserGroupInfos(Guid userInfoID)
        {
            return this.DataSource.Client.GetUserGroupInfos(userInfoID);
        }

        public override UserInfoHistoryEntity[] GetUserInfoHistories(Guid userInfoID)
        {
            return this.DataSource.Client.GetUserInfoHistories(userInfoID);
        }

        public override string GetUserInfoHistoryData(int historyID)
        {
            return this.DataSource.Client.GetUserInfoHistoryData(historyID);
        }

        public override UserEntity[] GetUsers()
        {
            // Fallback path: converts the older user info records into UserEntity objects.
            if (!this.IsUserProfileSupported)
                return RDMSBusinessHelper.ToUserEntities(this.DataSource.Client.GetUserInfos());

            return this.DataSource.Client.GetUsers();
        }

        public override string[] GetUsersLocked()
        {
            return this.DataSource.Client.GetUsersLocked();
        }

        public override Guid[] GetUsersWithSubscription()
        {
            return this.DataSource.Client.GetUsersWithSubscription();
        }

        public override bool IsRepositoryEmpty(Guid repositoryID)
        {
            return this.DataSource.Client.IsRepositoryEmpty(repositoryID);
        }

        public void ResetCachedUserTwoFactorInfo()
        {
            // Empties every entry, so the next GetTwoFactorInfo for any user goes to the server.
            this._cachedTwoFactor.Clear();
        }

        public override bool ResetPassword(UserEntity user, string newPassword)
        {
            // Success here is SaveResult.OK, while the other save and delete calls check
            // SaveResult.Saved.
            return this.DataSource.Client.ResetPassword(user, newPassword).Result == SaveResult.OK;
        }

        public override void ResetServerCache(ServerCacheElement cacheElement)
        {
            this.DataSource.Client.ResetServerCache(cacheElement);
        }

        public override SaveDataRowResult SaveGroupInfo(GroupInfoRow groupInfo)
        {
            // Existence is checked before the save, so the Updated or Inserted result reflects the
            // state before this call.
            var editMode = GroupInfoManager.GroupInfoExists(groupInfo);

            // Sends the group's OriginalName together with the group converted to its RDMO form.
            var result = this.DataSource.Client.SaveGroupInfo(groupInfo.OriginalName, RDMSBusinessHelper.ToRDMOGroupInfo(groupInfo));
            if (result.Result == SaveResult.Saved)
            {
                if (editMode)
                    return SaveDataRowResult.Updated;
                else
                    return SaveDataRowResult.Inserted;
            }

            return SaveDataRowResult.None;
        }

        public override bool SavePersonalConnections(string content)
        {
            // Without a current UserInfoID it returns false and sends nothing. Otherwise it
            // returns true without reading anything back from the server call.
            if (!SecurityManager.UserInfoID.HasValue)
                return false;

            this.DataSource.Client.SavePersonalConnections(content);
            return true;
        }

        public override SaveDataRowResult SaveRepository(RepositoryEntity repository)
        {
            // A name clash under the default manager shows an error and returns None before
            // anything is sent.
            if (RepositoryManager.RepositoryNameExists(repository.Name, repository.ID.ToString(), SecurityManager.DefaultManager))
            {
                UIService.ShowErrorMessage(MsgResources.TheRepositoryAlreadyExists, false);
                return SaveDataRowResult.None;
            }

            // Existence is checked before saving; a failed save returns None whatever the mode.
            var editMode = RepositoryManager.RepositoryExists(repository.ID.ToString(), SecurityManager.DefaultManager);

            var result = this.DataSource.Client.SaveRepository(repository);
            if (result.Result != SaveResult.Saved)
                return SaveDataRowResult.None;

            if (!editMode)
                return SaveDataRowResult.Inserted;

            return SaveDataRowResult.Updated;
        }

        public override SaveDataRowResult SaveRole(RoleEntity role, Guid[] userGroupInfos)
        {
            var editMode = RoleManager.RoleExists(role);
            // Mutates the passed role: its Groups are replaced by the string forms of
            // userGroupInfos. A null array would throw here.
            role.Groups = userGroupInfos.Select(x => x.ToString()).ToArray();
            var result = this.DataSource.Client.SaveRole(role, SaveRoleElement.All);

            if (result.Result != SaveResult.Saved)
                return SaveDataRowResult.None;

            // The server's Exists answer, when present, overrides the local guess. E.g. RoleExists
            // false but Exists true gives Updated; Exists null keeps the local value.
            editMode = result.Exists ?? editMode;

            if (!editMode)
                return SaveDataRowResult.Inserted;
            else
                return SaveDataRowResult.Updated;
        }

        public override SaveInfoItem[] SaveSubscriptions(SubscriptionEntity[] subscriptions)
        {
            return this.DataSource.Client.SaveSubscriptions(subscriptions);
        }

        public override bool SaveTwoFactorInfo(string userSecurityEntityID, TwoFactorInfo twoFactorInfo)
        {
            // Refused when two-factor is unsupported or the data source reports two-factor as
            // locked. Only Saved counts as success.
            if (!this.IsTwoFactorSupported)
                return false;

            if (this.DataSource.IsTwoFactorLocked)
                return false;

            var result = this.DataSource.Client.SaveTwoFactorInfo(userSecurityEntityID, twoFactorInfo);
            if (result.Result == SaveResult.Saved)
                return true;
            else
                return false;
        }

        public override SaveDataRowResult SaveUser(UserEntity user, bool editMode, string password, SaveUserInfoCustomData customData, Guid[] userGroupInfos, SaveUserElement saveElement)
        {
            // A null group list becomes empty, so the user's Groups is cleared rather than left
            // unchanged.
            if (userGroupInfos == null)
                userGroupInfos = new Guid[0];

            user.Groups = userGroupInfos.Select(x => x.ToString()).ToArray();

            BaseResultEntity result;
            // Edit mode sends SaveUser with saveElement and ignores password. Add mode sends
            // AddUser with password and ignores saveElement.
            if (editMode)
                result = this.DataSource.Client.SaveUser(user, saveElement);
            else
                result = this.DataSource.Client.AddUser(user, password);

            if (result.Result == SaveResult.Saved)
            {
                if (editMode)
                    return SaveDataRowResult.Updated;
                else
                    return SaveDataRowResult.Inserted;
            }

            // A duplicate login email gets its own message. Every other failure shows the generic
            // message with the result attached.
            if (result.Result == SaveResult.UserRepositoryLoginEmailDuplicate)
            {
                UIService.ShowErrorMessage(MsgResources.UnableToSaveUserDuplicateLoginEmail, false);
                return SaveDataRowResult.None;
            }

            UIService.ShowErrorMessage(MsgResources.UnableToSaveTheUser, result, false);
            return SaveDataRowResult.None;
        }

        public override void SaveUserSettings()
        {
            // Sends the current custom security's UserSettingsValue to the server.
            var result = this.DataSource.Client.SaveUserSettings(Managers.SecurityManager.CustomSecurity.UserSettingsValue);
        }

        /// <summary>
        /// Writes straight into the stored login user, so later GetUser clones carry the new
        /// overrides. It does nothing when the data source, the login info or the user is null.
        /// </summary>
        public override void SetCachedUserOverrides(string value)
        {
            if (this.DataSource == null)
                return;
            if (this.DataSource.LoginInfo == null)
                return;
            if (this.DataSource.LoginInfo.User != null)
            {
                this.DataSource.LoginInfo.User.UserAccount.ConnectionOverrides = value;
            }
        }

        public override void SetResetTwoFactor(string userID, bool resetTwoFactor)
        {
            this.DataSource.Client.SetResetTwoFactor(userID, resetTwoFactor);
        }

        /// <summary>
        /// Five-second cache, e.g. calls at 0 s and 3 s share one fetch, and a call at 6 s fetches
        /// again. A null from the server leaves the cache empty, so the next call fetches again.
        /// </summary>
        public override ServerUserType[] SupportedServerUserTypes()
        {
            if (this._supportedServerUserTypes != null)
            {
                if ((DateTime.UtcNow - this._supportedServerUserTypesLastUpdateTime).TotalMilliseconds < 5000)
                {
                    return this._supportedServerUserTypes;
                }
            }

            this._supportedServerUserTypes = this.DataSource.Client.SupportedServerUserTypes();
            this._supportedServerUserTypesLastUpdateTime = DateTime.UtcNow;
            return this._supportedServerUserTypes;
        }

        public override SaveDataRowResult UnlockUsers(string[] users)
        {
            var result = this.DataSource.Client.UnlockUsers(users);
            // Saved maps to Updated; any other result maps to None.
            if (result.Result == SaveResult.Saved)
                return SaveDataRowResult.Updated;
            else
                return SaveDataRowResult.None;
        }

        public override bool UpdateUserName(UserEntity user)
        {
            // Any exception from the rename call becomes false.
            try
            {
                return this.DataSource.Client.UpdateUserName(user).Result == SaveResult.Saved;
            }
            catch
            {
                return false;
            }
        }

        public override bool ValidateOfflinePassword(SecurityInfo securityInfo)
        {
            // The setting picks the path. Never accepts without a check. WhenSettingUp falls
            // through to the interactive prompt. Any other value checks the stored UserName and
            // Password silently.
            switch (ConnectionManager.DataSourceSettings.PromptForOfflinePassword)
            {
                case PromptForOfflinePassword.Never:
                    return true;
                case PromptForOfflinePassword.WhenSettingUp:
                    break;
                default:
                    return Validate(securityInfo, this.DataSource.Password, this.DataSource.UserName);
            }

            // The interactive path accepts Windows authentication at once and rejects a null
            // securityInfo.
            if (this.DataSource.UseWindowsAuthentication)
                return true;

            if (securityInfo == null)
                return false;

            // Up to three prompts, pre-filled with the offline user name. Cancel returns false at
            // once, and three failed attempts also return false.
            for (int i = 0; i < 3; i++)
            {
                IRDMSLoginResult dialogResult = UIService.ShowRDMSLogin(securityInfo.OfflineUser, string.Empty, true, true);
                if (dialogResult.Canceled)
                    return false;

                if (Validate(securityInfo, dialogResult.Password, dialogResult.UserName))
                    return true;
            }

            return false;
        }

        public override bool ValidateUserName(string userName, bool integratedSecurity, bool isNew)
        {
            return Validate(userName, integratedSecurity, isNew);
        }

        /// <summary>
        /// Keeps every item of source, including duplicates within it, and appends items of source1
        /// whose ID is not yet present. E.g. source [A, B] with source1 [B, C] gives [A, B, C].
        /// </summary>
        private RDMOGroupInfo[] ToDistinc(IEnumerable<RDMOGroupInfo> source, IEnumerable<RDMOGroupInfo> source1)
        {
            var distictList = new List<RDMOGroupInfo>(source);
            foreach (var gi in source1)
            {
                if (!(distictList.Exists(i => i.ID == gi.ID)))
                    distictList.Add(gi);
            }
            return distictList.ToArray();
        }

        /// <summary>
        /// Returns an empty array when the user is missing or has no role groups. Otherwise it
        /// fetches every group and keeps those whose ID text matches a role group, ignoring case.
        /// </summary>
        private RDMOGroupInfo[] GetRoleGroupInfos(Guid userInfoId)
        {
            var user = this.GetUser(userInfoId);
            if (user == null)
                return new RDMOGroupInfo[0];

            if (ArrayUtils.IsNullOrEmpty(user.RoleGroups))
                return new RDMOGroupInfo[0];

            return DataSource.Client.GetGroupInfos().Where(x => user.RoleGroups.Any(y => string.Equals(y, x.ID.ToString(), StringComparison.OrdinalIgnoreCase))).ToArray();
        }

        private bool Validate(SecurityInfo customSecurity, string password, string userName)
        {
            // Under Windows authentication with a known SID, the inputs are replaced by the
            // current Windows account name and its SID string, so the stored hash must be of that
            // SID.
            if (this.DataSource.UseWindowsAuthentication)
            {
                var windowIdentity = WindowsIdentity.GetCurrent();
                if (windowIdentity.User != null)
                {
                    userName = windowIdentity.Name;
                    password = windowIdentity.User.Value;
                }
            }

            // The candidate password is hashed and compared with OfflineHash. The user name must
            // then match OfflineUser exactly, including case.
            var hash = EncryptionManager.CreateHash(password);

            if (customSecurity.OfflineHash != hash)
                return false;

            return (customSecurity.OfflineUser == userName);
        }
        #endregion
    }
}
