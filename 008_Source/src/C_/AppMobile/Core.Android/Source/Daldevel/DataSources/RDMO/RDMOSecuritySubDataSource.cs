/*
 * Provides the security features and user and group management for a connection data source that
 * talks to a remote server over HTTP. Every server call goes through the parent data source, cast
 * to RDMOConnectionDataSource, and its Client. Most calls wait on the returned task's Result and
 * treat SaveResult.Success as success. Several capability flags are constants. The rest depend on
 * the offline state, on whether the login has user info, or on the parent's private vault type.
 */
using System;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMOSecuritySubDataSource : SecuritySubDataSource
    {
        public RDMOSecuritySubDataSource()
        {
        }

        /// <summary>
        /// Backs DataSourceAllowSharing, which IsSupported returns as is. It starts false, so the
        /// feature reports as unsupported until something sets it.
        /// </summary>
        bool m_DataSourceAllowSharing;
        /// <summary>
        /// Starts true and is set to false the first time the server hash call throws. From then
        /// on, this instance always uses the base hash without trying the server again.
        /// </summary>
        bool m_supportConnectionOverridesCache = true;

        public override string ConnectionProtocol
        {
            get
            {
                return "HTTP";
            }
        }

        public override string CurrentLoggedUserName
        {
            get
            {
                return DataSource.UserName;
            }
        }

        [XmlIgnore]
        public bool DataSourceAllowSharing
        {
            get { return m_DataSourceAllowSharing; }
            set { m_DataSourceAllowSharing = value; }
        }

        /// <summary>
        /// The password change goes through the server, so it is refused whenever OfflineManager
        /// reports offline.
        /// </summary>
        public override bool IsChangePasswordAllowed
        {
            get
            {
                if (OfflineManager.IsOffline)
                {
                    return false;
                }
                return true;
            }
        }

        public override bool IsConnectionUserOverrideSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsContentEncryptionSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the same owner flag as IsSystemAdministrator. Without login info the user is
        /// never treated as an administrator.
        /// </summary>
        public override bool IsDatabaseAdministrator
        {
            get
            {
                if (DataSource.LoginInfo == null)
                {
                    return false;
                }
                return DataSource.LoginInfo.UserInfo.IsOwner;
            }
        }

        
        public override bool IsDisableUserSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsMaximumUserReached
        {
            get
            {
                return DataSource.Client.IsMaximumUserReached();
            }
        }

        public override bool IsOfflinePasswordValidationSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Only LocalPrivateVault can give true. That needs the app to be online, login info to be
        /// present and a non-empty PrivateVaultFileName. When any of these fails, the break reaches
        /// the final false, as every other vault type does.
        /// </summary>
        public override bool IsPrivateVaultSupported
        {
            get
            {   
                switch (Parent.PrivateVaultConnectionType)
                {
                    case PrivateVaultConnectionType.SharedOnServer:
                        return false;
                    case PrivateVaultConnectionType.PublicVault:
                        return false;
                    case PrivateVaultConnectionType.LocalPrivateVault:
                        if (!OfflineManager.IsOffline && DataSource.LoginInfo != null)
                        {
                            return !string.IsNullOrEmpty(DataSource.PrivateVaultFileName);
                        }
                        break;
                    default:
                        return false;
                }

                
                return false;
            }
        }

        public override bool IsSupported
        {
            get
            {
                return DataSourceAllowSharing;
            }
        }

        public override bool IsSystemAdministrator
        {
            get
            {
                if (DataSource.LoginInfo == null)
                {
                    return false;
                }
                return DataSource.LoginInfo.UserInfo.IsOwner;
            }
        }

        public override bool IsWindowsAuthenticationSupported
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Null when Parent is not an RDMOConnectionDataSource. Proxy checks for this, but most
        /// other members use DataSource without checking.
        /// </summary>
        protected RDMOConnectionDataSource DataSource
        {
            get
            {
                return this.Parent as RDMOConnectionDataSource;
            }
        }


        protected RDMOProxy.IRDMOClient Proxy
        {
            get
            {
                if (DataSource == null)
                {
                    return null;
                }
                return DataSource.Client;
            }
        }


        /// <summary>
        /// When offline it returns false without calling the server. After a successful change, the
        /// new password is stored on the parent only if the parent does not prompt for a password.
        /// This keeps the saved credential in step with the server.
        /// </summary>
        public override bool ChangePassword(string oldPassword, string newPassword)
        {
            if (OfflineManager.IsOffline)
            {
                return false;
            }

            var changeSucceed = Proxy.ChangePassword(oldPassword, newPassword).Result == SaveResult.Success;
            if (changeSucceed)
            {
                // The loop only acts when DataSourceManager lists a source with the parent's ID.
                // It then updates the parent itself, not the matched source.
                foreach (var source in DataSourceManager.DataSources)
                {
                    if (source.ID == this.Parent.ID)
                    {
                        RDMOConnectionDataSource rdmDataSource = this.Parent as RDMOConnectionDataSource;

                        if (rdmDataSource != null && !rdmDataSource.PromptForPassword)
                        {
                            rdmDataSource.Password = newPassword;
                        }
                    }
                }
            }

            return changeSucceed;
        }

        /// <summary>
        /// Returns false when the parent is not an RDMO source or there is no configuration.
        /// Otherwise it initializes the provider, writes the provider's name and configuration into
        /// the settings (new settings if none exist) and re-encodes all connections with that
        /// provider. It then sends both to the server in one call.
        /// </summary>
        public override bool ChangeSecurityProvider(ISecurityProvider securityProvider, SecurityProviderConfigurationResult configurationResult)
        {
            RDMOConnectionDataSource rdmSource = this.Parent as RDMOConnectionDataSource;

            if (rdmSource == null || configurationResult == null)
            {
                return false;
            }

            // Connections are read before the try block, so a failure here is not turned into an
            // error message and false.
            Connection[] allConnections = this.DataSource.GetConnections();

            try
            {
                var currentSetting = rdmSource.GetDataSourceSettings();
                if (currentSetting == null)
                {
                    currentSetting = new DataSourceSettings();
                }

                securityProvider.Initialize(this.Parent, configurationResult);

                currentSetting.SecurityProviderName = securityProvider.Name;
                currentSetting.SecurityProviderSettings = configurationResult.Configuration;

                var rdmInfos = RDMOConnectionDataSource.ToRDMOConnectionInfos(this.Parent, allConnections, securityProvider);

                return rdmSource.Client.ChangeSecurityProvider(rdmInfos, RDMOConnectionDataSource.ToRDMODataSourceSettings(currentSetting)).Result == SaveResult.Success;
            }
            catch (Exception ex)
            {
                // Any failure while initializing, converting or sending is shown to the user and
                // reported as false instead of being thrown.
                UIService.ShowErrorMessage(ex.ToString());
                return false;
            }
        }

        public override bool DeleteGroupInfo(System.Guid groupInfoId)
        {
            return DataSource.Client.DeleteGroupInfo(groupInfoId).Result == SaveResult.Success;
        }

        public override bool DeleteUser(UserEntity user)
        {
            return DataSource.Client.DeleteUserInfo(user.UserSecurity.ID).Result == SaveResult.Success;
        }

        /// <summary>
        /// Asks the server for the connection overrides hash while that is still believed to be
        /// supported. Any exception switches this instance to the base hash for good.
        /// </summary>
        public override string GetConnectionOverridesHash()
        {
            if (!m_supportConnectionOverridesCache)
            {
                return base.GetConnectionOverridesHash();
            }
            else
            {
                try
                {
                    return DataSource.Client.GetConnectionOverridesHash();
                }
                catch
                {
                    m_supportConnectionOverridesCache = false;
                    return base.GetConnectionOverridesHash();
                }
            }
        }

        /// <summary>
        /// Gets the group infos for one user from the server and converts them into a DataTable for
        /// callers that bind to tables.
        /// </summary>
        public override System.Data.DataTable GetGroupInfos(System.Guid userInfoId)
        {
            return RDMOBusinessHelper.ToDataTable(DataSource.Client.GetGroupInfosByUserInfoId(userInfoId));
        }

        public override System.Data.DataTable GetGroupInfos()
        {
            return RDMOBusinessHelper.ToDataTable(DataSource.Client.GetGroupInfos());
        }

        /// <summary>
        /// Looks up the private data source by this data source's ID as a string. It returns an
        /// empty string unless that source is an online drive source, in which case its connections
        /// come back as XML.
        /// </summary>
        public override string GetPrivateConnections()
        {
            var onlinePrivateSource = PrivateConnectionManager.GetPrivateDataSource(this.DataSource.ID.ToString()) as DaldevelOnlineDriveConnectionDataSource;

            if (onlinePrivateSource == null)
            {
                return string.Empty;
            }

            return onlinePrivateSource.GetXmlConnections();
        }

        /// <summary>
        /// Returns null when there is no login info. Otherwise it converts the logged-in user's
        /// info into a UserEntity.
        /// </summary>
        public override UserEntity GetUser()
        {
            if(DataSource.LoginInfo == null && DataSource.Client == null)
            {
                return null;
            }
            if (DataSource.LoginInfo == null)
            {
                return null;
            }
            return RDMOBusinessHelper.ToUser(DataSource.LoginInfo.UserInfo);
        }

        public override UserEntity GetUser(System.Guid userId)
        {
            return DataSource.Client.GetUser(userId);
        }

        public override System.Guid[] GetUserGroupInfos(System.Guid userInfoID)
        {
            return DataSource.Client.GetUserGroupInfos(userInfoID);
        }

        public override UserEntity[] GetUsers()
        {
            return DataSource.Client.GetUsers();
        }

        public override SaveDataRowResult SaveGroupInfo(GroupInfoRow groupInfo)
        {
            // Checked before the save so the result can tell Updated from Created. A refused save
            // gives Refused whatever this value is.
            bool modeEdit = GroupInfoManager.GroupInfoExists(groupInfo);
            if (DataSource.Client.SaveGroupInfo(groupInfo.OriginalName, RDMOBusinessHelper.ToRDMGroupInfo(groupInfo)).Result == SaveResult.Success)
            {
                if (modeEdit)
                {
                    return SaveDataRowResult.Updated;
                }
                return SaveDataRowResult.Created;
            }
            else
            {
                return SaveDataRowResult.Refused;
            }
        }

        /// <summary>
        /// A null group list becomes empty, so user.Groups is never null. Groups are sent as GUID
        /// strings. On success the caller's editMode picks Updated or Created. On failure the
        /// server result, cast to string, is added to the error message and Refused is returned.
        /// </summary>
        public override SaveDataRowResult SaveUser(UserEntity user, bool editMode, string password, SaveUserInfoCustomData customData, System.Guid[] userGroupInfos)
        {
            if (userGroupInfos == null)
            {
                userGroupInfos = new System.Guid[] { };
            }
            user.Groups = userGroupInfos.Select(c => c.ToString()).ToArray();
            BaseResultEntity result = DataSource.Client.SaveUser(user);
            if (result.Result == SaveResult.Success)
            {
                if (editMode)
                {
                    return SaveDataRowResult.Updated;
                }
                return SaveDataRowResult.Created;
            }
            else
            {
                UIService.ShowErrorMessage(Properties.MsgResources.UnableToSaveTheUser + (string)result);
            }


            return SaveDataRowResult.Refused;
        }

        public override void SaveUserSettings()
        {
            DataSource.Client.SaveUserSettings(SecurityManager.CustomSecurity.UserSettingsValue);
        }

        public override void SetCachedUserOverrides(string value)
        {
            // Quietly does nothing when there is no parent, login info or user info to hold the
            // cached overrides.
            if(DataSource == null || DataSource.LoginInfo == null || DataSource.LoginInfo.UserInfo == null)
            {
                return;
            }

            DataSource.LoginInfo.UserInfo.ConnectionOverrides = value;
        }

        public override ServerUserType[] SupportedServerUserTypes()
        {
            // Only Active Directory users are offered as a server user type.
            return new[] { ServerUserType.ActiveDirectory };
        }

        /// <summary>
        /// Passes straight away unless the settings ask for the offline password on each attempt.
        /// Otherwise the user gets up to three prompts. A cancel fails at once, and a password
        /// passes when its hash equals OfflineHash. For example, two wrong tries and then the right
        /// one give true on the third prompt, while three wrong tries give false.
        /// </summary>
        public override bool ValidateOfflinePassword(SecurityInfo securityInfo)
        {
            if (ConnectionManager.DataSourceSettings.PromptForOfflinePassword != PromptForOfflinePassword.OnAttempt)
            {
                return true;
            }

            if (securityInfo == null)
            {
                return false;
            }

            for (int i = 0; i < 3; i++)
            {
                var result = UIService.ShowRDMOLogin(securityInfo.OfflineUser, string.Empty, true);
                if (result.Canceled)
                {
                    return false;
                }

                var hash = EncryptionManager.CreateHash(result.Password);
                if (securityInfo.OfflineHash == hash)
                {
                    return true;
                }
            }

            return false;
        }

        public override bool ValidateUserName(string userName, bool integratedSecurity, bool isNew)
        {
            // An empty name fails without a message. A non-empty name that is not a valid email
            // shows an error and fails.
            if (string.IsNullOrEmpty(userName)) return false;

            if (!ValidationHelper.IsValidEmail(userName))
            {
                UIService.ShowErrorMessage(Properties.MsgResources.TheUserNameMustBeAValidEmail);
                return false;
            }

            return true;
        }
    }
}
