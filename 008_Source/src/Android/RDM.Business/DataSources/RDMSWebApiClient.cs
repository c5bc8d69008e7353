/*
 * Implements IRDMSClient as a thin client over a web API: each public operation wraps a call on
 * RDMSWebClient in a lambda and passes it to one of the ExecuteAction, ExecuteEntityAction,
 * ExecuteDataAction or ExecuteMultipleAction helpers of this partial class. Every lambda reads the
 * WebClient property, so a login through the assigned DataSource happens each time a lambda runs,
 * not when the public method is entered. DataSource must be set before any operation, because the
 * WebClient getter dereferences it. The UserCanceled flag is shared between the login loop and the
 * web client, and a failed login attempt sets ConnectionManager.IsReady to false.
 */
using System;
using System.Net;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Results;

using Daldevel.Server.ApiWrapper;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public sealed partial class RDMSWebApiClient : IRDMSClient
    {
        private const string WEB_API_PATH = "/api/";

        private bool _useLastStoredToken;

        /// <summary>
        /// Holds the cancel flag while no web client exists; once _webClient is set, the
        /// UserCanceled accessors bypass this field and use the client instead.
        /// </summary>
        private bool _lastUserCanceled = false;
        private RDMSWebClient _webClient;
        private RDMSConnectionDataSource _dataSource;
        private bool _firstLoginAttempt = true;

        public RDMSConnectionDataSource DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        public RDMSWebApiClient()
        {
        }

        /// <summary>
        /// Routes to the web client when one exists and otherwise to _lastUserCanceled; a write
        /// made while a client exists leaves _lastUserCanceled unchanged, so if the client is later
        /// cleared the older stored value is reported again.
        /// </summary>
        public bool UserCanceled
        {
            get
            {
                if (webClient == null)
                    return _lastUserCanceled;
                return webClient.UserCanceled;
            }
            set
            {
                if (webClient != null)
                {
                    webClient.UserCanceled = value;
                    return;
                }
                _lastUserCanceled = value;
            }
        }

        /// <summary>
        /// Raw accessor over _webClient with no login side effect; UserCanceled uses it so that
        /// checking or setting the flag never triggers a login, unlike WebClient.
        /// </summary>
        private RDMSWebClient webClient
        {
            get { return _webClient; }
            set { _webClient = value; }
        }

        /// <summary>
        /// Logs in through DataSource on every read and then returns _webClient, which this getter
        /// never assigns itself. The finally block runs CompleteLogin on every exit path, including
        /// returns of null and rethrown exceptions.
        /// </summary>
        private RDMSWebClient WebClient
        {
            get
            {
                try
                {
                    // In test-login mode there is exactly one attempt with no catch: the argument
                    // is false when a two-factor server is required and true otherwise, and any
                    // exception escapes to the caller.
                    if (DataSource.TestLoginMode)
                    {
                        if (DataSource.IsTwoFactorServerRequired)
                            DataSource.Login(false);
                        else
                            DataSource.Login(true);
                        return _webClient;
                    }
                    else
                    {
                        // Counts down 2, 1, 0 for at most three attempts; the i == 2 test makes
                        // only the first attempt pass true to Login, and both retries pass false.
                        for (int i = 2; i >= 0; i--)
                        {
                            try
                            {
                                var loginResult = DataSource.Login(i==2);

                                // A cancel that Login records without throwing still yields null
                                // rather than the client.
                                if (this.UserCanceled)
                                    return null;
                                return _webClient;
                            }
                            catch (UserCancelConnectionException)
                            {
                                this.UserCanceled = true;
                                Managers.ConnectionManager.IsReady = false;
                                throw;
                            }
                            catch (Exception ex)
                            {
                                Managers.ConnectionManager.IsReady = false;

                                if (this.UserCanceled)
                                    return null;
                                // Only these two exception types are retried; for example a login
                                // exception on attempts i = 2 and i = 1 loops again, while on i =
                                // 0 the getter marks the user as canceled and returns null. Any
                                // other exception type is rethrown on its first occurrence.
                                if (ex is RDMSLoginException || ex is ActionFailedRetryException)
                                {
                                    if (i != 0)
                                        continue;
                                    this.UserCanceled = true;
                                    return null;
                                }
                                else
                                    throw;
                            }
                        }
                        return null;
                    }
                }
                finally
                {
                    this.CompleteLogin();
                }
            }
        }

        public BaseResultEntity AddLogEntry(LogEntryEntity logEntry)
        {
            // The lambda defers the WebClient read, and so the login, until the helper invokes it.
            return ExecuteAction<SaveInfoEntity>(() => WebClient.AddLogEntry(logEntry));
        }

        public BaseResultEntity AddUser(UserEntity user, string password)
        {
            return ExecuteAction<BaseResultEntity>(() => WebClient.AddUser(user, password));
        }

        public void BackupNow()
        {
            // The entity returned by the backup call is discarded, so callers get no status from
            // this method.
            ExecuteEntityAction<SaveInfoEntity>(() => WebClient.BackupNow(), ExecuteActionLogMode.Default);
        }

        public BaseResultEntity ChangePassword(Guid changePasswordID, string newPassword)
        {
            return ExecuteAction<SaveInfoEntity>(() => WebClient.ChangePassword(changePasswordID, newPassword));
        }

        public BaseResultEntity ChangePassword(string oldPassword, string newPassword)
        {
            return ExecuteAction<SaveInfoEntity>(() => WebClient.ChangePassword(oldPassword, newPassword));
        }

        public BaseResultEntity CheckIn(Guid connectionID)
        {
            return ExecuteAction<SaveInfoEntity>(() => WebClient.CheckIn(connectionID));
        }

        public BaseResultEntity CheckOut(Guid connectionID, string comment, DateTime? expirationDate)
        {
            return ExecuteAction<SaveInfoEntity>(() => WebClient.CheckOut(connectionID, comment, expirationDate));
        }

        public ConnectionHandbookPage CreateConnectionHandbookPage(ConnectionHandbookPage connectionHandbookPage)
        {
            return ExecuteDataAction<ConnectionHandbookPage>(() => WebClient.CreateConnectionHandbookPage(connectionHandbookPage));
        }

        public BaseResultEntity DeleteAttachment(RDMOAttachmentItem attachment)
        {
            return ExecuteAction<DeleteInfoEntity>(() => WebClient.DeleteAttachment(attachment));
        }

        public bool DeleteConnection(Connection connection)
        {
            // The connection's ID is sent in its string form. A null result maps to false;
            // otherwise the DeleteInfoEntity is read as a BaseResultEntity and only SaveResult.Ok
            // gives true.
            var result = ExecuteEntityAction<DeleteInfoEntity>(() => WebClient.DeleteConnection(connection.ID.ToString()), ExecuteActionLogMode.Default);

            if (result != null)
                return ((BaseResultEntity)result).Result == SaveResult.Ok;
            return false;
        }

        public bool DeleteConnectionHandbookHistory(string historyID)
        {
            var result = ExecuteEntityAction<DeleteInfoEntity>(() => WebClient.DeleteConnectionHandbookHistory(historyID), ExecuteActionLogMode.Default);

            if (result != null)
                return ((BaseResultEntity)result).Result == SaveResult.Ok;
            return false;
        }

        public bool DeleteConnectionHandbookPage(Guid pageID)
        {
            var result = ExecuteEntityAction<DeleteInfoEntity>(() => WebClient.DeleteConnectionHandbookPage(pageID), ExecuteActionLogMode.Default);

            if (result != null)
                return ((BaseResultEntity)result).Result == SaveResult.Ok;
            return false;
        }

        public bool DeleteConnectionLogs(DeleteConnectionLogFilter filter)
        {
            // The helper's bool is returned directly rather than derived from a result entity as
            // in the other delete methods.
            return ExecuteDataAction<bool>(() => WebClient.DeleteConnectionLogs(filter));
        }

        public bool DeleteDataSourceSettingHistory(int historyId)
        {
            // Same null-or-Ok mapping as DeleteConnection, so a missing response and a non-Ok
            // result both appear to the caller as false.
            var result = ExecuteEntityAction<DeleteInfoEntity>(() => WebClient.DeleteDataSourceSettingHistory(historyId), ExecuteActionLogMode.Default);

            if (result != null)
                return ((BaseResultEntity)result).Result == SaveResult.Ok;
            return false;
        }

        public BaseResultEntity DeleteGroupInfo(Guid securityGroupId)
        {
            return ExecuteAction<BaseResultEntity>(() => WebClient.DeleteGroupInfo(securityGroupId));
        }

        public BaseResultEntity DeleteGroupInfoHistory(int historyID)
        {
            return ExecuteAction<BaseResultEntity>(() => WebClient.DeleteGroupInfoHistory(historyID));
        }

        public void DeleteHistory(Guid? connectionID, int? historyID, DateTime? date)
        {
            var result = ExecuteEntityAction<SaveInfoEntity>(() => WebClient.DeleteHistory(connectionID, historyID, date), ExecuteActionLogMode.Default);
        }

        public BaseResultEntity DeleteRepository(Guid repositoryId, Guid? newRepositoryID)
        {
            return ExecuteAction<BaseResultEntity>(() => WebClient.DeleteRepository(repositoryId, newRepositoryID));
        }

        public BaseResultEntity DeleteRoleInfo(Guid id)
        {
            return ExecuteAction<BaseResultEntity>(() => WebClient.DeleteRoleInfo(id));
        }

        public BaseResultEntity DeleteUserInfo(Guid id)
        {
            return ExecuteAction<BaseResultEntity>(() => WebClient.DeleteUserInfo(id));
        }

        public BaseResultEntity DeleteUserInfoHistory(int historyID)
        {
            return ExecuteAction<BaseResultEntity>(() => WebClient.DeleteUserInfoHistory(historyID));
        }

        public BaseResultEntity DeleteUserRoamingSetting(Guid settingID)
        {
            return ExecuteAction<BaseResultEntity>(() => WebClient.DeleteUserRoamingSetting(settingID));
        }

        public byte[] DownloadAttachmentDocument(Guid attachmentID)
        {
            return ExecuteDataAction<byte[]>(() => WebClient.DownloadAttachmentDocument(attachmentID));
        }

        public void EntriesDeleteHistory(Guid? connectionID, int? historyID, DateTime? date)
        {
            var result = ExecuteEntityAction<SaveInfoEntity>(() => WebClient.EntriesDeleteHistory(connectionID, historyID, date), ExecuteActionLogMode.Default);

        }

        public RemoteCommandBatchResult ExecuteBatchRemoteCommands(RemoteCommandBatchInput input)
        {
            return ExecuteDataAction<RemoteCommandBatchResult>(() => WebClient.ExecuteBatchRemoteCommands(input));
        }

        public RemoteCommandResult ExecuteRemoteCommand(string commandName, RemoteCommandInput input)
        {
            return ExecuteDataAction<RemoteCommandResult>(() => WebClient.ExecuteRemoteCommand(commandName, input));
        }

        public string[] GenerateAlternateBackupCodes()
        {
            var data = ExecuteEntityAction<InfoDataEntity<string[]>>(() => WebClient.GenerateAlternateBackupCodes(), ExecuteActionLogMode.Default);

            // Returns null both when no entity comes back and when its Result is anything other
            // than Ok; only a successful result exposes Data.
            if (data == null || data.Result != SaveResult.Ok)
                return null;

            return data.Data;
        }

        public bool GenerateAndSendAlternateEmailValidationCode()
        {
            // PrepareLogin runs before the action here, whereas the other operations log in only
            // through the WebClient getter.
            PrepareLogin();

            return ExecuteDataAction<bool>(() => WebClient.GenerateSendAlternateEmailValidationCode());
        }

        public AccountInfoEntity GetAccountInfo()
        {
            return ExecuteDataAction<AccountInfoEntity>(() => WebClient.GetAccountInfo());
        }

        public LogEntryEntity[] GetAdministrationLogs(LogAdministrationFilter logFilter)
        {
            var result = ExecuteMultipleAction<LogEntryEntity>(() => WebClient.GetAdministrationLogs(logFilter));

            // A null from the helper becomes an empty array, so callers can iterate the logs
            // without a null check.
            return result ?? new LogEntryEntity[0];
        }

        public ConnectionStateInformation[] GetAllConnectionStates()
        {
            // Unlike GetAdministrationLogs, a null from the helper is passed through unchanged, so
            // callers must handle null.
            var result = ExecuteMultipleAction<ConnectionStateInformation>(() => WebClient.GetAllConnectionStates());

            return result;
        }
    }
}
