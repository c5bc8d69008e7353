using System;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Business.Results;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>The team server's client as the data source and its parts call it.</summary>
    public interface IRDMSClient
    {
        bool UserCanceled { get; set; }

        BaseResultEntity AddLogEntry(LogEntryEntity logEntry);

        BaseResultEntity AddUser(UserEntity user, string password);

        void BackupNow();

        BaseResultEntity ChangePassword(Guid changePasswordID, string newPassword);

        BaseResultEntity ChangePassword(string oldPassword, string newPassword);

        BaseResultEntity CheckIn(Guid connectionID);

        BaseResultEntity CheckOut(Guid connectionID, string comment, DateTime? expirationDate);

        ConnectionHandbookPage CreateConnectionHandbookPage(ConnectionHandbookPage connectionHandbookPage);

        BaseResultEntity DeleteAttachment(RDMOAttachmentItem attachment);

        bool DeleteConnection(Connection connection);

        bool DeleteConnectionHandbookHistory(string historyID);

        bool DeleteConnectionHandbookPage(Guid pageID);

        bool DeleteConnectionLogs(DeleteConnectionLogFilter filter);

        bool DeleteDataSourceSettingHistory(int historyId);

        BaseResultEntity DeleteGroupInfo(Guid securityGroupId);

        BaseResultEntity DeleteGroupInfoHistory(int historyID);

        void DeleteHistory(Guid? connectionID, int? historyID, DateTime? date);

        BaseResultEntity DeleteRepository(Guid repositoryId, Guid? newRepositoryID);

        BaseResultEntity DeleteRoleInfo(Guid id);

        BaseResultEntity DeleteUserInfo(Guid id);

        BaseResultEntity DeleteUserInfoHistory(int historyID);

        BaseResultEntity DeleteUserRoamingSetting(Guid settingID);

        byte[] DownloadAttachmentDocument(Guid attachmentID);

        void EntriesDeleteHistory(Guid? connectionID, int? historyID, DateTime? date);

        RemoteCommandBatchResult ExecuteBatchRemoteCommands(RemoteCommandBatchInput input);

        RemoteCommandResult ExecuteRemoteCommand(string commandName, RemoteCommandInput input);

        string[] GenerateAlternateBackupCodes();

        bool GenerateAndSendAlternateEmailValidationCode();

        AccountInfoEntity GetAccountInfo();

        LogEntryEntity[] GetAdministrationLogs(LogAdministrationFilter logFilter);

        ConnectionStateInformation[] GetAllConnectionStates();

        RDMOAttachmentItem[] GetAttachments(string connectionID);

        Business.Entities.AuthAnvilSettingsEntity GetAuthAnvilSettings();

        BackupJobEntity GetBackupJob();

        ConnectionStateInformationDetail GetCheckOut(Guid connectionID);

        string GetConnectionCacheID();

        CacheValues GetConnectionCacheIDAndVersion(Guid dataSourceID);

        ConnectionHandbookPage GetConnectionHandbookPage(Guid connectionID, Guid pageID);

        ConnectionHandbookPage[] GetConnectionHandbookPages(Guid connectionID);

        ConnectionHandbookPageSummary[] GetConnectionHandbookPagesSummary(Guid connectionID);

        string GetConnectionLogsBackup(DeleteConnectionLogFilter filter);

        string GetConnectionOverridesHash();

        ConnectionHandbookPageHistory[] GetConnectionWikiHistories(Guid connectionID);

        UserEntity GetCurrentUser(string password);

        RDMODataSourceSettings GetData(string proxyConnectionCacheID, byte[] version, string repositoryID);

        RDMODataSourceInfo GetDataSourceInfo();

        DataSourceSettingHistoryEntity[] GetDataSourceSettingHistories();

        string GetDataSourceSettingHistoryData(int historyData);

        BackupLogEntity[] GetDatabaseBackupLogs(string backupLogId);

        DuoDevice[] GetDuoDevices(string username);

        DuoSettingsEntity GetDuoSettings();

        string GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateAttachmentType);

        bool GetForcePublicIPValidation();

        GroupInfoHistoryEntity[] GetGroupInfoHistories(Guid groupInfoID);

        string GetGroupInfoHistoryData(int historyID);

        RDMOGroupInfo[] GetGroupInfos();

        RDMOGroupInfo[] GetGroupInfosByUserInfoId(Guid userInfoId);

        string[] GetGroupNames();

        ConnectionHistoryEntity[] GetHistory(Guid connectionID);

        string GetHistoryData(Guid connectionID, int historyID);

        ConnectionHistoryEntity[] GetHistoryDeleted();

        ConnectionStateInformationDetail GetLockEdit(Guid connectionID);

        LogEntryEntity[] GetLogEntries(LogFilterEntity logFilter);

        LogMessageEntity[] GetLogMessages(LogServerFilter filter);

        string[] GetLogProfilers();

        string[] GetLoggedUserNames();

        LoginAttemptEntity[] GetLoginAttempt(LoginAttemptFilterEntity filter);

        string[] GetMachineNames();

        byte[] GetMaxSessionVersion(Guid dataSourceID);

        ConnectionLogEntity[] GetOpenedConnectionInfo(Guid connectionID);

        ConnectionLogEntity[] GetOpenedConnections();

        string GetPersonalConnectionCacheID();

        string GetPersonalConnections();

        RDMOAttachmentItem[] GetPrivateAttachments(string connectionID, PrivateAttachmentType privateAttachmentType);

        InfoDataEntity<RemoteCommandDefinition> GetRemoteCommandDefinition(string key);

        RepositoryEntity[] GetRepositories();

        RepositoryEntity GetRepository(Guid repositoryID);

        string GetRepositoryName(Guid repositoryID);

        RoleInfoEntity[] GetRoleInfos();

        RoleEntity[] GetRoles();

        byte[][] GetServerVersions();

        SubscriptionEntity[] GetSubscriptions(Guid userID);

        TodoEntity[] GetTodoData(RDMSTodoFilter filter);

        int GetTwoFactorEmailInterval();

        TwoFactorInfo GetTwoFactorInfo(string userID);

        UserEntity GetUser(Guid userID);

        Guid[] GetUserGroupInfos(Guid userInfoID);

        UserInfoHistoryEntity[] GetUserInfoHistories(Guid userInfoID);

        string GetUserInfoHistoryData(int historyID);

        UserInfoEntity[] GetUserInfos();

        string[] GetUserNames();

        Daldevel.Server.Models.UserRoamingSettingModel GetUserRoamingSettings(UserRoamingSettingType settingType, string cacheID);

        UserEntity[] GetUsers();

        string[] GetUsersLocked();

        Guid[] GetUsersWithSubscription();

        InfoDataEntity<bool> IsRepositoryEmpty(Guid repositoryId);

        SaveInfoEntity LockEdit(Guid dataSourceId);

        void LogOff();

        RDMSLoginInfo Login(string userName, RDMOLoginParameters parameters);

        InfoDataEntity<LoginEntity> LoginPartial(string dsName, RDMOLoginParameters parameters);

        SaveInfoEntity MarkAsClosed(Guid dataSourceId);

        SaveInfoEntity MarkAsClosedRunnings(Guid dataSourceId);

        void PrepareLogin();

        SaveInfoEntity ReleaseLockEdit(Guid dataSourceId);

        SaveInfoEntity ResetPassword(UserEntity user, string host);

        BaseResultEntity ResetServerCache(ServerCacheElement cacheElement);

        void ResetWebClient();

        SaveInfoEntity SaveAccount(Models.UserProfileModel saveAccountInfo);

        SaveInfoEntity SaveAccount(SaveAccountInfoEntity saveAccountInfo);

        SaveInfoEntity SaveAttachment(RDMOAttachmentItem attachment);

        SaveInfoEntity SaveBackupJob(BackupJobEntity backupInfo);

        SaveInfoEntity SaveConnection(RDMOConnectionInfo connection);

        SaveInfoEntity SaveConnectionOverride(RDMOConnectionOverrideInfo connection);

        SaveInfoEntity SaveConnections(RDMOConnectionInfo[] connections);

        SaveInfoEntity SaveDataSourceSettings(RDMODataSourceSettings settings);

        BaseResultEntity SaveGroupInfo(string name, RDMOGroupInfo info);

        BaseResultEntity SavePersonalConnections(string content);

        SaveInfoEntity SavePersonnalConnections(string jsonContent);

        BaseResultEntity SaveRepository(RepositoryEntity repositoryEntity);

        BaseResultEntity SaveRole(RoleEntity roleEntity, SaveRoleElement element);

        InfoMultipleDataEntity<SaveInfoItem> SaveSubscriptions(SubscriptionEntity[] subscriptionEntities);

        SaveInfoEntity SaveTodo(TodoEntity todoEntity);

        SaveInfoEntity SaveTodoUsers(RDMSTodoUsers todoEntity);

        BaseResultEntity SaveTwoFactorInfo(TwoFactorInfo infos);

        BaseResultEntity SaveTwoFactorInfo(string userLogin, TwoFactorInfo infos);

        BaseResultEntity SaveUser(UserEntity user, SaveUserElement element);

        BaseResultEntity SaveUserRoamingSetting(Daldevel.Server.Models.UserRoamingSettingModel user);

        BaseResultEntity SaveUserSettings(string userPreferences);

        BaseResultEntity SendValidationCodeEmail(Guid dataSourceId, string lastValidationCode, string resetPasswordValidationCode);

        BaseResultEntity SendValidationCodeEmail(string lastValidationCode, string resetPasswordValidationCode);

        InfoDataEntity<Twilio.Model.Message> SendValidationCodeSms(Guid? userId, string phoneNumber, string countryCode);

        InfoDataEntity<Twilio.Model.Message> SendValidationCodeSms(string phoneNumber, string countryCode);

        BaseResultEntity SetResetTwoFactor(string userId, bool isNewDevice);

        ServerUserType[] SupportedServerUserTypes();

        bool TouchProxy();

        SaveInfoEntity TruncateHistory(DateTime beforeDate);

        BaseResultEntity UnlockUsers(string[] usernames);

        InfoDataEntity<Connections.ConnectionHandbookPage> UpdateConnectionHandbookPage(Connections.ConnectionHandbookPage handbookPage);

        SaveInfoEntity UpdateLogEntry(LogEntryEntity logEntryEntity);

        BaseResultEntity UpdateLogEntryEnd(LogConnectionClosedInfo logEntryId, DateTime endDateTime, string closePrompt);

        SaveInfoEntity UpdateLogEntryEnd(LogConnectionClosedInfo logEntryInfo);

        BaseResultEntity UpdateUserName(UserEntity userEntity);

        SaveInfoEntity UploadAttachmentDocument(Guid attachmentId, byte[] documentContent);

        InfoDataEntity<bool> Validate(string dsName, string password);

        BaseResultEntity SendValidationCodeEmail();

        InfoDataEntity<Twilio.Model.Message> SendValidationCodeSms();
    }
}
