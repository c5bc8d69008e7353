using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Server.ApiWrapper;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The call helpers of the team server's client, and the calls (log-in, log-off, repositories, users, roles…)
    /// that the other parts of this class leave out. Every name the parts use for the server's web client
    /// (<c>webClient</c>, <c>WebClient</c>, <c>repository</c>, <c>Client</c>, a request's <c>r</c>) is the one
    /// <see cref="RDMSWebClient"/>; the ones that go through <see cref="WebClient"/> log in first when needed.
    /// </summary>
    public sealed partial class RDMSWebApiClient
    {
        private RDMSWebClient repository => WebClient;

        private RDMSWebClient Client => WebClient;

        // between the start of a log-in and its end
        private bool _loggingIn;

        public void PrepareLogin()
        {
            _loggingIn = true;
            if (_webClient == null)
            {
                _webClient = new RDMSWebClient(DataSource.Server.TrimEnd('/') + WEB_API_PATH) { UserCanceled = _lastUserCanceled };
            }

            UpdateWebClientProfiler();
        }

        private void CompleteLogin()
        {
            _firstLoginAttempt = false;
            _loggingIn = false;
        }

        public void ResetWebClient()
        {
            _webClient = null;
            _useLastStoredToken = false;
        }

        public RDMSLoginInfo Login(string userName, RDMOLoginParameters parameters)
        {
            PrepareLogin();
            var answer = webClient.LoginRsa(userName, parameters);
            _loggingIn = false;
            var info = new RDMSLoginInfo { ErrorMessage = answer.ErrorMessage };
            switch (answer.Result)
            {
                case SaveResult.OK:
                    info.Result = ServerLoginResult.Successful;
                    break;
                case SaveResult.AccessDenied:
                    info.Result = ServerLoginResult.InvalidCredentials;
                    return info;
                default:
                    info.Result = ServerLoginResult.Undetermined;
                    return info;
            }

            info.SessionKey = webClient.TokenId;
            _useLastStoredToken = true;
            var user = webClient.GetCurrentUser(new RDMOLoginParameters { Password = parameters.Password, SafePassword = parameters.SafePassword, RepositoryID = parameters.RepositoryID });
            info.User = user == null ? null : user.Data;
            info.ServerVersion = webClient.GetServerInformation()?.Data?.Version;
            LogServerProfiles(info);
            return info;
        }

        public void LogOff()
        {
            if (_webClient != null && !string.IsNullOrEmpty(_webClient.TokenId))
            {
                _webClient.LogOut();
            }
        }

        public bool TouchProxy()
        {
            var loggingIn = _loggingIn;
            PrepareLogin();
            _loggingIn = loggingIn;
            return webClient.ServerPublicKey != null || webClient.GetServerInformation() != null;
        }

        public byte[] GetMaxSessionVersion(Guid dataSourceID)
        {
            return RetrieveData(() => WebClient.GetMaxSessionVersion(dataSourceID.ToString()));
        }

        public ConnectionLogEntity[] GetOpenedConnectionInfo(Guid connectionID)
        {
            return RetrieveArray(() => WebClient.GetOpenedConnectionInfo(connectionID));
        }

        public ConnectionLogEntity[] GetOpenedConnections()
        {
            return RetrieveArray(() => WebClient.GetOpenedConnections());
        }

        public string GetPersonalConnectionCacheID()
        {
            return RetrieveData(() => WebClient.GetPersonnalConnectionCacheID());
        }

        public string GetPersonalConnections()
        {
            return RetrieveData(() => WebClient.GetPersonnalConnections());
        }

        public RDMOAttachmentItem[] GetPrivateAttachments(string connectionID, PrivateAttachmentType privateAttachmentType)
        {
            return RetrieveArray(() => WebClient.GetPrivateAttachments(connectionID, privateAttachmentType.ToString())).ToRDMOs();
        }

        public RepositoryEntity[] GetRepositories()
        {
            return RetrieveArray(() => WebClient.GetRepositories());
        }

        public RepositoryEntity GetRepository(Guid repositoryID)
        {
            return RetrieveData(() => WebClient.GetRepository(repositoryID));
        }

        public string GetRepositoryName(Guid repositoryID)
        {
            return RetrieveData(() => WebClient.GetRepositoryName(repositoryID));
        }

        public RoleInfoEntity[] GetRoleInfos()
        {
            return RetrieveArray(() => WebClient.GetRoleInfos());
        }

        public RoleEntity[] GetRoles()
        {
            return RetrieveArray(() => WebClient.GetRoles());
        }

        public byte[][] GetServerVersions()
        {
            return RetrieveArray(() => WebClient.GetServerVersions());
        }

        public SubscriptionEntity[] GetSubscriptions(Guid userID)
        {
            return RetrieveArray(() => WebClient.GetSubscriptions(userID));
        }

        public TodoEntity[] GetTodoData(RDMSTodoFilter filter)
        {
            return RetrieveArray(() => WebClient.GetTodoData(filter));
        }

        public int GetTwoFactorEmailInterval()
        {
            return RetrieveData(() => WebClient.GetTwoFactorEmailInterval());
        }

        public TwoFactorInfo GetTwoFactorInfo(string userID)
        {
            return RetrieveData(() => WebClient.GetEncrypted2FAInfo(new Guid(userID)));
        }

        public UserEntity GetUser(Guid userID)
        {
            return RetrieveData(() => WebClient.GetUser(userID));
        }

        public Guid[] GetUserGroupInfos(Guid userInfoID)
        {
            return RetrieveArray(() => WebClient.GetUserGroupInfos(userInfoID));
        }

        public UserInfoHistoryEntity[] GetUserInfoHistories(Guid userInfoID)
        {
            return RetrieveArray(() => WebClient.GetUserInfoHistories(userInfoID));
        }

        public string GetUserInfoHistoryData(int historyID)
        {
            return RetrieveData(() => WebClient.GetUserInfoHistoryData(historyID));
        }

        public UserInfoEntity[] GetUserInfos()
        {
            return RetrieveArray(() => WebClient.GetUserInfos());
        }

        public string[] GetUserNames()
        {
            return RetrieveArray(() => WebClient.GetUserNames());
        }

        public Daldevel.Server.Models.UserRoamingSettingModel GetUserRoamingSettings(UserRoamingSettingType settingType, string cacheID)
        {
            return RetrieveData(() => WebClient.GetUserRoamingSettings(settingType, cacheID));
        }

        public UserEntity[] GetUsers()
        {
            return RetrieveArray(() => WebClient.GetUsers());
        }

        public string[] GetUsersLocked()
        {
            return RetrieveArray(() => WebClient.GetUsersLocked());
        }

        public Guid[] GetUsersWithSubscription()
        {
            return RetrieveArray(() => WebClient.GetUsersWithSubscription());
        }

        public BaseResultEntity ResetServerCache(ServerCacheElement cacheElement)
        {
            return RetrieveResult(() => WebClient.InvalidateCacheElement(cacheElement));
        }

        public BaseResultEntity SavePersonalConnections(string content)
        {
            return RetrieveResult(() => WebClient.SavePersonnalConnections(content));
        }

        public ServerUserType[] SupportedServerUserTypes()
        {
            return RetrieveArray(() => WebClient.SupportedServerUserTypes());
        }

        private T ExecuteAction<T>(Func<T> action) where T : BaseResultEntity
        {
            return RetrieveValue(action);
        }

        private T ExecuteEntityAction<T>(Func<T> action, ExecuteActionLogMode logMode) where T : BaseResultEntity
        {
            return RetrieveValue(action, logMode);
        }

        private T ExecuteDataAction<T>(Func<InfoDataEntity<T>> action)
        {
            return RetrieveData(action);
        }

        private T[] ExecuteMultipleAction<T>(Func<InfoMultipleDataEntity<T>> action)
        {
            return RetrieveArray(action);
        }

        private T ExecuteFunc<T>(Func<T> action) where T : BaseResultEntity
        {
            return RetrieveValue(action);
        }

        private T ExecuteWithRetry<T>(Func<T> action) where T : BaseResultEntity
        {
            return RetrieveValue(action);
        }

        private T LoginWithWrapper<T>(Func<T> action) where T : BaseResultEntity
        {
            return TryAndRetury(action);
        }

        private T RunSafe<T>(Func<T> action) where T : BaseResultEntity
        {
            return RetrieveValue(action);
        }

        /// <summary>
        /// A request on the web client. During a log-in (which asks the server's policies before the session exists) it
        /// goes straight to the client, so that a failure goes back to the log-in instead of to a retry that logs in
        /// again; otherwise through the retry, on the client as it stands or, without one, after the log-in.
        /// </summary>
        private T DoRequest<T>(Func<RDMSWebClient, T> request, ExecuteActionLogMode logMode = ExecuteActionLogMode.Event) where T : BaseResultEntity
        {
            if (_loggingIn && _webClient != null)
            {
                return request(_webClient);
            }

            return RetrieveValue(() => request(_webClient ?? WebClient), logMode);
        }

        public BaseResultEntity SendValidationCodeEmail()
        {
            return ExecuteWithRetry(() => webClient.SendValidationCodeEmail());
        }

        public InfoDataEntity<Twilio.Model.Message> SendValidationCodeSms()
        {
            return ExecuteWithRetry(() => webClient.SendValidationCodeSms());
        }
    }
}
