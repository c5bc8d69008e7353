using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.RDMOProxy
{
    /// <summary>
    /// The calls of the online service: account sign-in, data sources and their entries, security, logs, attachments,
    /// online backups, licences, custom installers, the online drive and support messages.
    /// </summary>
    public interface IRDMOClient
    {
        bool UserCanceled { get; set; }

        string LastUserName { get; }

        RDMOLoginInfo Login(string userName, string password, string dataSourceID = null);

        void PersistHeader(RDMOLoginInfo loginInfo);

        void PrepareLogin();

        void ResetWebClient();

        RDMOApplyLicenseResult ApplyLicense(string key);

        RDMODataSourceInfo[] GetDataSources(string userName, string password);

        RDMODataSourceInfo GetDataSourceInfo();

        RDMODataSourceDetailInfo GetDataSourceDetailInfo();

        RDMODriveDataSourceInfo[] GetDriveDataSources();

        string GetDriveConnectionsFileUrl(string fileName);

        RDMODataSourceSettings GetDataSourceSettingsAndConnectionsEx(byte[] version);

        SaveInfoEntity SaveDataSourceSettings(RDMODataSourceSettings settings);

        RDMOConnectionsUpdateInfo GetConnectionsEx(byte[] version);

        CacheValues GetConnectionCacheIDAndVersion();

        byte[] GetMaxSessionVersion();

        SaveInfoEntity SaveConnection(RDMOConnectionInfo connection);

        SaveInfoEntity SaveConnections(RDMOConnectionInfo[] connections);

        bool DeleteConnection(Connection connection);

        SaveInfoEntity SaveConnectionOverride(RDMOConnectionOverrideInfo connectionOverride);

        string GetConnectionOverridesHash();

        bool IsMaximumUserReached();

        SaveInfoEntity ChangePassword(string oldPassword, string newPassword);

        SaveInfoEntity ChangeSecurityProvider(RDMOConnectionInfo[] connections, RDMODataSourceSettings settings);

        UserEntity[] GetUsers();

        UserEntity GetUser(Guid userID);

        BaseResultEntity SaveUser(UserEntity user);

        SaveInfoEntity DeleteUserInfo(Guid userInfoID);

        void SaveUserSettings(string userSettings);

        RDMOGroupInfo[] GetGroupInfos();

        RDMOGroupInfo[] GetGroupInfosByUserInfoId(Guid userInfoID);

        Guid[] GetUserGroupInfos(Guid userInfoID);

        SaveInfoEntity SaveGroupInfo(string originalName, RDMOGroupInfo groupInfo);

        SaveInfoEntity DeleteGroupInfo(Guid groupInfoID);

        SaveInfoEntity AddLogEntry(RDMOLogEntry logEntry);

        SaveInfoEntity UpdateLogEntry3(LogEntryEntity logEntry);

        SaveInfoEntity UpdateLogEntry4(Guid logEntryID, DateTime endDateTime, string closePrompt);

        RDMOLogEntries GetLogEntries(RDMOLogFilter filter);

        LogEntryEntity[] GetOpenedConnections();

        LogEntryEntity[] GetOpenedConnectionInfo(Guid connectionID);

        string[] GetGroupNames();

        string[] GetMachineNames();

        string[] GetUserNames();

        ConnectionHistoryEntity[] GetHistory(Guid connectionID);

        string GetHistoryData(Guid connectionID, int historyID);

        ConnectionHistoryEntity[] GetHistoryDeleted();

        void DeleteHistory(Guid? connectionID, int? historyID, DateTime? date);

        void TruncateHistory(DateTime date);

        RDMOAttachmentItem[] GetAttachments(string connectionID);

        RDMOAttachmentItem[] GetPrivateAttachments(string connectionID, PrivateAttachmentType privateSubType);

        string GetEmbeddedAttachment(string connectionID, string privateSubType);

        byte[] GetAttachmentDocument(string connectionID, string attachmentID);

        SaveInfoEntity SaveAttachment(RDMOAttachmentItem attachment);

        SaveInfoEntity SaveAttachmentDocument(string connectionID, string attachmentID, byte[] data);

        SaveInfoEntity DeleteAttachment(RDMOAttachmentItem attachment);

        RDMOSaveBackupResult SaveBackupHistory(RDMOSaveBackupInfo backup, byte[] data);

        string[] GetBackupDataSources();

        RDMOBackupHistory[] GetBackupHistory(string dataSourceName);

        byte[] RestoreBackupHistory(string dataSourceName, int historyID);

        RDMOSaveBackupResult SaveBackupHistoryNote(string dataSourceName, int historyID, string note);

        RDMOSaveBackupResult StarBackupHistory(string dataSourceName, int historyID, bool star);

        SaveInfoEntity DeleteBackup(string dataSourceName);

        SaveInfoEntity DeleteBackupHistory(string dataSourceName, int historyID);

        RDMOCreateAccountResult CreateAccount(RDMOCreateAccountInfo createAccountInfo);

        RDMOAccountInfo GetAccountInfo();

        SaveInfoEntity SaveAccount(RDMOSaveAccountInfo accountInfo);

        RDMOUserLicense[] GetUserLicenses();

        SaveInfoEntity SaveUserLicense(RDMOUserLicense userLicense);

        SaveInfoEntity DeleteUserLicense(string userLicenseID);

        RDMOCustomInstaller[] GetCustomInstallers();

        RDMOCustomInstaller[] GetCustomInstallersPvm();

        RDMOCustomInstallerTemplate[] GetCustomInstallerTemplates();

        RDMOCustomInstallerTemplate[] GetCustomInstallerTemplatesPvm();

        SaveInfoEntity AddCustomInstaller(RDMOCustomInstaller customInstaller, byte[] data);

        SaveInfoEntity DeleteCustomInstaller(string customInstallerID);

        void SendSupportMessage(string companyName, string email, string subject, string message, string details, string version, List<RDMOEmailAttachment> attachments);

        void SendErrorMessage(string companyName, string email, string details, string message, string version);
    }
}
