/*
 * Keeps a login session to an online drive service and lists that service's drive data sources.
 * Server, user name and password are kept on the instance, with the password held as a
 * SecureString. Login tries the credentials once, then may borrow the password from RDMOManager's
 * global session or prompt through UIService, and retries once. The last result code decides
 * between returning the client and returning null after a message. GetDriveDataSources logs in on
 * every call and stores whatever Login returns as the cached client, so a failed login clears the
 * cache. Logoff and Dispose drop the client state and the password.
 */
using System;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Java.Lang;
using Exception = Java.Lang.Exception;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class DaldevelOnlineDriveManager : IDisposable, ICloudDataSource
    {
        /// <summary>
        /// Only the SecureString is stored; the Password property converts to and from a plain
        /// string on each get and set.
        /// </summary>
        private SecureString m_loggedPassword;

        /// <summary>
        /// Static, so it is shared by all instances. Only the first client.Login call in Login
        /// updates it, and only when that call returns non-null info; otherwise the previous value
        /// is kept.
        /// </summary>
        public static RDMOLoginResult LastLoginResult = RDMOLoginResult.Success;
        private IRDMOClient m_rdmoClient;
        private bool m_isLogged;
        private string m_server;
        private bool m_useDefaultDaldevelOnlineCredentials;
        private string m_userName;

        /// <summary>
        /// Only stores the settings; nothing connects until Login runs.
        /// </summary>
        public DaldevelOnlineDriveManager(string serverUrl, string userName, string password, bool useDefaultDaldevelOnlineCredentials)
        {
            Server = serverUrl;
            UserName = userName;
            Password = password;
            UseDefaultDaldevelOnlineCredentials = useDefaultDaldevelOnlineCredentials;
        }

        public bool IsLogged
        {
            get
            {
                return m_isLogged;
            }
            private set
            {
                m_isLogged = value;
            }
        }

        public string Password
        {
            get
            {
                return StringUtils.FromSecureString(m_loggedPassword);
            }

            private set
            {
                m_loggedPassword = StringUtils.ToSecureString(value);
            }
        }

        public string Server
        {
            get
            {
                return m_server;
            }
            private set
            {
                m_server = value;
            }
        }
        
        public bool UseDefaultDaldevelOnlineCredentials
        {
            get
            {
                return m_useDefaultDaldevelOnlineCredentials;
            }
            private set
            {
                m_useDefaultDaldevelOnlineCredentials = value;
            }
        }

        public string UserName
        {
            get
            {
                return m_userName;
            }
            private set
            {
                m_userName = value;
            }
        }

        /// <summary>
        /// Created lazily and bound to this manager. It is created again after Dispose or a failed
        /// GetDriveDataSources has set the field to null.
        /// </summary>
        private IRDMOClient RdmoClient
        {
            get
            {
                if (m_rdmoClient == null)
                {
                    m_rdmoClient = new RDMOWebApiClient(this);
                }

                return m_rdmoClient;
            }
        }

        /// <summary>
        /// Clears the client reference, then disposes and clears the password.
        /// </summary>
        public void Dispose()
        {
            if (m_rdmoClient != null)
            {
                m_rdmoClient = null;
            }

            if (m_loggedPassword != null)
            {
                m_loggedPassword.Dispose();
                m_loggedPassword = null;
            }
        }

        /// <summary>
        /// If Server is empty, Login returns null before any client is created, so m_rdmoClient
        /// becomes null and an empty array is returned.
        /// </summary>
        public RDMODriveDataSourceInfo[] GetDriveDataSources()
        {
            m_rdmoClient = Login();
            if (m_rdmoClient == null)
            {
                return new RDMODriveDataSourceInfo[0];
            }

            return m_rdmoClient.GetDriveDataSources();
        }

        public IRDMOClient Login()
        {
            // Without a server no client is created and no prompt is shown.
            if (string.IsNullOrEmpty(Server))
            {
                return null;
            }
            IRDMOClient client = RdmoClient;
            // Resets the cancel flag so that an earlier cancelled prompt does not carry over into
            // this attempt.
            client.UserCanceled = false;
            // Expanded values are written back, so the fields keep the expanded form for later
            // calls.
            UserName = VariableManager.ExpandVariables(UserName);
            Password = VariableManager.ExpandVariables(Password);
            // This branch replaces the stored credentials with the global session's credentials.
            // If that session is not logged in, it logs in first, passing true when the automatic
            // sign-in option is off, and stops here if that login fails.
            if (UseDefaultDaldevelOnlineCredentials)
            {
                if (!RDMOManager.IsLogged)
                {
                    if (!RDMOManager.Login(OptionManager.Options.RDMOAutomaticSignIn == false))
                    {
                        return null;
                    }
                }

                UserName = RDMOManager.LoggedUserName;
                Password = RDMOManager.LoggedPassword;
            }

            // This flag stays true unless the first attempt returns Success or GracePeriod. A null
            // result or any other result code leads to a second attempt.
            bool isLogin = true;

            RDMOLoginInfo rdmoLoginInfo = null;

            rdmoLoginInfo = client.Login(UserName, Password, null);
            LastLoginResult = rdmoLoginInfo?.Result ?? LastLoginResult;

            if (rdmoLoginInfo != null)
            {
                if (rdmoLoginInfo.Result == RDMOLoginResult.Success || rdmoLoginInfo.Result == RDMOLoginResult.GracePeriod)
                {
                    isLogin = false;
                }
            }

            if (isLogin)
            {
                // If the global session is logged in as the same user, its password is reused
                // without a prompt.
                if (RDMOManager.LoggedUserName == UserName && RDMOManager.IsLogged)
                {
                    Password = RDMOManager.LoggedPassword;
                }
                else
                {
                    bool cancel = false;

                    // A cancelled prompt marks the client as cancelled and returns null. Otherwise
                    // the entered email and password replace the stored credentials.
                    IRDMOLoginResult result = UIService.ShowRDMOLogin(UserName, Password);
                    if (result.Canceled)
                    {
                        client.UserCanceled = true;
                        cancel = true;
                    }
                    else
                    {
                        Password = result.Password;
                        UserName = result.Email;
                    }
                    if (cancel)
                    {
                        return null;
                    }
                }
            }

            if (isLogin)
            {
                // The second attempt does not update LastLoginResult. A null result here returns
                // null without showing a message.
                rdmoLoginInfo = client.Login(UserName, Password, null);
                if (rdmoLoginInfo == null)
                {
                    return null;
                }
            }

            // If the first attempt returned Success, the retry is skipped and the header is
            // persisted on the same client. For example, a retry that returns UserIsLocked shows
            // the locked message and returns null, and IsLogged keeps its earlier value.
            switch (rdmoLoginInfo.Result)
            {
                case RDMOLoginResult.Success:
                    RdmoClient.PersistHeader(rdmoLoginInfo);
                    IsLogged = true;
                    return client;
                case RDMOLoginResult.GracePeriod:
                    RdmoClient.PersistHeader(rdmoLoginInfo);
                    IsLogged = true;
                    UIService.ShowMessage(MsgResources.YourRemoteDesktopManagerOnlineSubscriptionIsExpiredYouAreInGracePeriod);
                    return client;
                case RDMOLoginResult.SubscriptionExpired:
                    UIService.ShowRDMOExpiredSubscriptionMessage(MsgResources.YourRemoteDesktopManagerOnlineDataSourceIsDisabled);
                    return null;
                case RDMOLoginResult.SubscriptionExpiredOwnerOnly:
                    UIService.ShowRDMOExpiredSubscriptionMessage(MsgResources.YourRemoteDesktopManagerOnlineDataSourceSubscriptionIsExpiredOnlyTheOwnerCanConnect);
                    return null;
                case RDMOLoginResult.SubscriptionInvalid:
                    UIService.ShowErrorMessage(MsgResources.TheCurrentDataSourceSubscriptionIsInvalid, false);
                    return null;
                case RDMOLoginResult.UserLimitReach:
                    UIService.ShowErrorMessage(MsgResources.TooManyUsersConfiguredForTheCurrentRemoteDesktopManagerOnlineSubscription, false);
                    return null;
                case RDMOLoginResult.UserIsDisabled:
                    UIService.ShowErrorMessage(MsgResources.TheUserIsDisabled, false);
                    return null;
                case RDMOLoginResult.UserIsLocked:
                    UIService.ShowErrorMessage(MsgResources.TheUserIsLocked, false);
                    return null;
                case RDMOLoginResult.UserNotFound:
                    UIService.ShowErrorMessage(MsgResources.TheUserIsNotFound, false);
                    return null;
                case RDMOLoginResult.UserIsNotApproved:
                    UIService.ShowErrorMessage(MsgResources.TheUserIsNotApproved, false);
                    return null;
                case RDMOLoginResult.DataSourceDoesNotExist:
                    UIService.ShowErrorMessage(MsgResources.InvalidOrDeletedDataSource, false);
                    return null;
                // Any result code not listed above is reported as bad credentials.
                default:
                    UIService.ShowErrorMessage(MsgResources.InvalidUserNameOrPasswordPleaseVerifyYourCredentials, false);
                    return null;
            }
        }

        /// <summary>
        /// Only the password reference is cleared here; the user name and server are kept for the
        /// next Login.
        /// </summary>
        public void Logoff(bool resetCredentials = true)
        {
            IsLogged = false;
            RdmoClient.ResetWebClient();


            if (resetCredentials)
            {
                m_loggedPassword = null;
            }
        }

        #region ICloudDataSource

        /// <summary>
        /// Called through the interface, the returned client is discarded; callers can read
        /// IsLogged to see the outcome.
        /// </summary>
        void ICloudDataSource.Login()
        {
            Login();
        }

        #endregion
    }
}
