using System;
using System.Net.Http;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Connections;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http.Headers;
using Daldevel.RemoteDesktopManager.Managers;
#if RDM_DESKTOP
using System.Security.Principal;
#endif
using Daldevel.Server.ApiWrapper;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Business.Results;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public sealed partial class RDMSWebApiClient : IRDMSClient
    {
        public RDMOAttachmentItem[] GetAttachments(string connectionID)
        {
            return DoRequest(r => r.Get<InfoMultipleDataEntity<AttachmentItem>>($"connection/{connectionID}/attachments")).ToRDMOs();
        }

        public Business.Entities.AuthAnvilSettingsEntity GetAuthAnvilSettings()
        {
            var infoData = DoRequest(r => r.Get<InfoDataEntity<Business.Entities.AuthAnvilSettingsEntity>>($"datasource/authanvilsettings"));
            if (infoData != null && infoData.Result == SaveResult.Success)
            {
                return infoData.Data;
            }

            return null;
        }

        public BackupJobEntity GetBackupJob()
        {
            return this.DoRequest(
                r =>
                {
                    return r.Get<InfoDataEntity<BackupJobEntity>>("datasource/backupjob");
                });
        }

        public ConnectionStateInformationDetail GetCheckOut(Guid connectionID)
        {
            return this.DoRequest(
                r =>
                {
                    return r.Get<InfoDataEntity<ConnectionStateInformationDetail>>($"connection/{connectionID}/checkout");
                });
        }

        public string GetConnectionCacheID()
        {
            return DoRequest(r => r.Get<InfoDataEntity<string>>("datasource/connectioncacheid"));
        }

        public CacheValues GetConnectionCacheIDAndVersion(Guid dataSourceID)
        {
            return DoRequest(
                r =>
                {
                    var url = $"datasource/connectioncacheidandversion/{dataSourceID}";
                    url += $"?RepositoryId={Globals.RepositoryId}";

                    var resp = r.Get<InfoDataEntity<CacheValues>>(url);
                    return resp;
                });
        }

        public ConnectionHandbookPage GetConnectionHandbookPage(Guid connectionID, Guid pageID)
        {
            return DoRequest(r => r.Get<InfoDataEntity<ConnectionHandbookPage>>($"connection/{connectionID}/wikipage/{pageID}"));
        }

        public ConnectionHandbookPageSummary[] GetConnectionHandbookPagesSummary(Guid connectionID)
        {
            return DoRequest(r => r.Get<InfoMultipleDataEntity<ConnectionHandbookPageSummary>>($"connection/{connectionID}/wikipagessummary"));
        }

        public ConnectionHandbookPage[] GetConnectionHandbookPages(Guid connectionID)
        {
            return DoRequest(r => r.Get<InfoMultipleDataEntity<ConnectionHandbookPage>>($"connection/{connectionID}/wikipages"));
        }

        public string GetConnectionLogsBackup(DeleteConnectionLogFilter filter)
        {
            return DoRequest(r => r.Post<InfoDataEntity<string>>("datasource/connectionlogsbackup", filter));
        }

        public string GetConnectionOverridesHash()
        {
            return DoRequest(r => r.Get<InfoDataEntity<string>>("datasource/connectionoverridesHash"));
        }

        public ConnectionHandbookPageHistory[] GetConnectionWikiHistories(Guid connectionID)
        {
            return DoRequest(r => r.Get<InfoMultipleDataEntity<ConnectionHandbookPageHistory>>($"connection/{connectionID}/wikipagehistories"));
        }

        public UserEntity GetCurrentUser(string password)
        {
            var loginParameters = new RDMOLoginParameters();
            loginParameters.Password = password;
            loginParameters.LocalMachineName = Environment.MachineName;
            loginParameters.LocalUserName = SecurityManager.CurrentWindowsUserName;
            return this.DoRequest(
                r =>
                {
                    return r.Post<InfoDataEntity<UserEntity>>("currentuser", loginParameters);
                });
        }

        public RDMODataSourceSettings GetData(string proxyConnectionCacheID, byte[] version, string repositoryID)
        {

            var options = new DataOptionsEntity { ConnectionCacheID = proxyConnectionCacheID, Version = version, RepositoryID = repositoryID };

            if (UserCanceled)
                return null;

            var data = DoRequest(r => r.Post<InfoDataEntity<DataSourceSettingsEntity>>("datasource/@loaddata", options), ExecuteActionLogMode.None);

            if (data == null)
                return null;

            if (data.Result != SaveResult.Success)
                return null;

            var dataSourceSettingsEntity = data.Data;

            if (dataSourceSettingsEntity == null)
                return null;

            var returnResult = dataSourceSettingsEntity.ToRDMO();
            //Must be set after deserialization as we do not want to change Serialization object for DataSource

            returnResult.Connections = dataSourceSettingsEntity.Connections.ToRDMOs();
            returnResult.Version = dataSourceSettingsEntity.Version;
            returnResult.RepositoryID = dataSourceSettingsEntity.RepositoryID;
            returnResult.ConnectionCacheID = dataSourceSettingsEntity.ConnectionCacheID;
            returnResult.IntelligentCacheID = dataSourceSettingsEntity.IntelligentCacheID;
            returnResult.Settings = dataSourceSettingsEntity.Settings;
            returnResult.IsConnectionCached = dataSourceSettingsEntity.IsConnectionCached;
            returnResult.IncludeConnections = true;

            return returnResult;
        }

        public BackupLogEntity[] GetDatabaseBackupLogs(string backupLogId)
        {
            return this.DoRequest(
                r =>
                {
                    return r.Get<InfoMultipleDataEntity<BackupLogEntity>>($"datasource/databasebackuplogs/{backupLogId}");
                });
        }

        public RDMODataSourceInfo GetDataSourceInfo()
        {
            return this.DoRequest(
                r =>
                {
                    return r.Get<InfoDataEntity<DataSourceInfoEntity>>("datasource/datasourceinfo");
                }).ToRDMO();
        }

        public DataSourceSettingHistoryEntity[] GetDataSourceSettingHistories()
        {
            return DoRequest(r => r.Get<InfoMultipleDataEntity<DataSourceSettingHistoryEntity>>("datasource/datasourcesettingshistories"));
        }

        public string GetDataSourceSettingHistoryData(int historyData)
        {
            return DoRequest(r => r.Get<InfoDataEntity<string>>($"datasource/datasourcesettingshistories/{historyData}"));
        }

        public DuoDevice[] GetDuoDevices(string username)
        {
            try
            {
                return this.DoRequest(r => r.Get<InfoMultipleDataEntity<DuoDevice>>($"datasource/duodevices?username={username}"));
            }
            catch
            {
                return this.DoRequest(r => r.Get<InfoMultipleDataEntity<DuoDevice>>("datasource/duodevices"));
            }
        }

        public DuoSettingsEntity GetDuoSettings()
        {
            return DoRequest(r => r.Get<InfoDataEntity<DuoSettingsEntity>>("datasource/duosettings"));
        }

        public string GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateAttachmentType)
        {
            return DoRequest(r => r.Get<InfoDataEntity<string>>($"connection/{connectionID}/embeddedattachment/{privateAttachmentType}"));
        }

        public bool GetForcePublicIPValidation()
        {
            return DoRequest(r => r.Get<InfoDataEntity<bool>>($"datasource/forcepublicipvalidation"));
        }

        public GroupInfoHistoryEntity[] GetGroupInfoHistories(Guid groupInfoID)
        {
            return DoRequest(r => r.Get<InfoMultipleDataEntity<GroupInfoHistoryEntity>>($"datasource/groupinfohistories/{groupInfoID}"));
        }

        public string GetGroupInfoHistoryData(int historyID)
        {
            return DoRequest(r => r.Get<InfoDataEntity<string>>($"datasource/groupinfohistories/{historyID}/data"));
        }

        public RDMOGroupInfo[] GetGroupInfos()
        {
            return DoRequest(r => r.Get<InfoMultipleDataEntity<GroupInfoEntity>>("datasource/groupinfos")).ToRDMOs();
        }

        public RDMOGroupInfo[] GetGroupInfosByUserInfoId(Guid userInfoId)
        {
            return DoRequest(r => r.Get<InfoMultipleDataEntity<GroupInfoEntity>>($"datasource/groupinfosbyuserinfoid/{userInfoId.ToString()}")).ToRDMOs();
        }

        public string[] GetGroupNames()
        {
            return DoRequest(r => r.Get<InfoMultipleDataEntity<string>>("datasource/groupnames"));
        }

        public ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            return DoRequest(r => r.Get<InfoMultipleDataEntity<ConnectionHistoryEntity>>($"connection/{connectionID}/history"));
        }

        public string GetHistoryData(Guid connectionID, int historyID)
        {
            return DoRequest(r => r.Get<InfoDataEntity<string>>($"connection/{connectionID}/history/{historyID}"));
        }

        public ConnectionHistoryEntity[] GetHistoryDeleted()
        {
            return DoRequest(r => r.Get<InfoMultipleDataEntity<ConnectionHistoryEntity>>("datasource/historydeleted"));
        }

        public ConnectionStateInformationDetail GetLockEdit(Guid connectionID)
        {
            return this.DoRequest(
                r =>
                {
                    return r.Get<InfoDataEntity<ConnectionStateInformationDetail>>($"connection/{connectionID}/lockedit");
                });
        }

        public LogEntryEntity[] GetLogEntries(LogFilterEntity logFilter)
        {
            var result = DoRequest(r => r.Post<InfoMultipleDataEntity<LogEntryEntity>>("datasource/logentries", logFilter));

            return result ?? new LogEntryEntity[] { };
        }

        public string[] GetLoggedUserNames()
        {
            return DoRequest(r => r.Get<InfoMultipleDataEntity<string>>("datasource/loggedusernames"));
        }

        public LoginAttemptEntity[] GetLoginAttempt(LoginAttemptFilterEntity filter)
        {
            return DoRequest(r => r.Post<InfoMultipleDataEntity<LoginAttemptEntity>>("datasource/loginattempt", filter));
        }

        public LogMessageEntity[] GetLogMessages(LogServerFilter filter)
        {
            return DoRequest(r => r.Post<InfoMultipleDataEntity<LogMessageEntity>>("datasource/logmessages", filter));
        }

        public string[] GetLogProfilers()
        {
            return DoRequest(r => r.Get<InfoMultipleDataEntity<string>>("datasource/logprofilers"));
        }

        public string[] GetMachineNames()
        {
            return DoRequest(r => r.Get<InfoMultipleDataEntity<string>>("datasource/machinenames"));
        }
    }
}
