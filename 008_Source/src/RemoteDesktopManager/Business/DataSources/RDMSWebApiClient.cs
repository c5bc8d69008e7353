using System;
using System.Web.Services;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Business.Twilio.Model;
using Daldevel.Server.ApiWrapper;
using Daldevel.Utils;

using RDMWEB = Daldevel.Server.ApiWrapper;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Defines an RDMS web client that may be used to interact with an RDMS Web Service.
    /// </summary>
    public sealed partial class RDMSWebApiClient : IRDMSClient
    {
        #region Private methods

        #region Client manager Methods

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoMultipleDataEntity<Daldevel.RemoteDesktopManager.Business.Entities.RoleEntity>
            UnsafeGetRoles() => cf6928a59974f06f9967db300a34c2127.GetRoles();

        private Entities.InfoMultipleDataEntity<byte[]> UnsafeGetServerVersions() => cf6928a59974f06f9967db300a34c2127.GetServerVersions();

        private Entities.InfoMultipleDataEntity<RemoteCommandDefinition> UnsafeGetRemoteCommandDefinitions() => cf6928a59974f06f9967db300a34c2127.GetRemoteCommandDefinitions();

        #endregion
        #region Users Methods

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<int> UnsafeGetTwoFactorEmailInterval() => webClient.GetTwoFactorEmailInterval();

        private Entities.InfoMultipleDataEntity<TwoFactorAuthenticationType> UnsafeGetTwoFactorSupportedType() => webClient.GetTwoFactorSupportedType();

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoMultipleDataEntity<UserInfoEntity> UnsafeGetUserInfos() => cf6928a59974f06f9967db300a34c2127.GetUserInfos();

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoMultipleDataEntity<string> UnsafeGetUserNames() => cf6928a59974f06f9967db300a34c2127.GetUserNames();

        private Entities.InfoMultipleDataEntity<UserEntity> UnsafeGetUsers() => cf6928a59974f06f9967db300a34c2127.GetUsers();

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoMultipleDataEntity<string> UnsafeGetUsersLocked() => cf6928a59974f06f9967db300a34c2127.GetUsersLocked();

        private Entities.InfoMultipleDataEntity<Guid> UnsafeGetUsersWithSubscription() => cf6928a59974f06f9967db300a34c2127.GetUsersWithSubscription();

        private Entities.InfoDataEntity<bool> UnsafeKeepAlive()
        {
            cf6928a59974f06f9967db300a34c2127.KeepAlive();

            return null;
        }

        private Entities.BaseResultEntity UnsafeSendValidationCodeEmail()
        {
            return RunSafe(() => webClient.SendValidationCodeEmail());
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<Message> UnsafeSendValidationCodeSms()
        {
            return RunSafe(() => webClient.SendValidationCodeSms());
        }

        private Entities.InfoMultipleDataEntity<ServerUserType> UnsafeSupportedServerUserTypes() => cf6928a59974f06f9967db300a34c2127.SupportedServerUserTypes();

        #endregion

        #region Log Methods

        private Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity UnsafeAddLogEntry(Daldevel.RemoteDesktopManager.Business.Entities.LogEntryEntity logEntry)
        {
            return cf6928a59974f06f9967db300a34c2127.AddLogEntry(logEntry);
        }

        #endregion

        #region User management

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeAddUser(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user
            , string password)
        {
            return cf6928a59974f06f9967db300a34c2127.AddUser(user, password);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity UnsafeChangePassword(Guid userID, string password)
        {
            return cf6928a59974f06f9967db300a34c2127.ChangePassword(userID, password);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity UnsafeChangePassword(string username, string password)
        {
            return cf6928a59974f06f9967db300a34c2127.ChangePassword(username, password);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity UnsafeCheckIn(Guid connectionId)
        {
            return cf6928a59974f06f9967db300a34c2127.CheckIn(connectionId);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity UnsafeCheckOut(Guid connectionId, string comment, DateTime? expirationDate)
        {
            return cf6928a59974f06f9967db300a34c2127.CheckOut(connectionId, comment, expirationDate);
        }

        #endregion

        #region ConnectionHandbookPages

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<ConnectionHandbookPage> UnsafeCreateConnectionHandbookPage(ConnectionHandbookPage handbook) => cf6928a59974f06f9967db300a34c2127.CreateConnectionHandbookPage(handbook);

        #endregion

        #region Delete Methods

        private Daldevel.RemoteDesktopManager.Business.Entities.DeleteInfoEntity UnsafeDeleteAttachment(Daldevel.RemoteDesktopManager.Business.Entities.RDMOAttachmentItem attachmentItem)
        {
            return cf6928a59974f06f9967db300a34c2127.DeleteAttachment(attachmentItem.ToAttachmentItem());
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.DeleteInfoEntity UnsafeDeleteConnection(Connection connection)
        {
            return cf6928a59974f06f9967db300a34c2127.DeleteConnection(connection.ID.ToString());
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.DeleteInfoEntity UnsafeDeleteConnectionHandbookHistory(
            string hashValueData)
        {
            return cf6928a59974f06f9967db300a34c2127.DeleteConnectionHandbookHistory(hashValueData);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.DeleteInfoEntity UnsafeDeleteConnectionHandbookPage(
            Guid handbookId)
        {
            return cf6928a59974f06f9967db300a34c2127.DeleteConnectionHandbookPage(handbookId);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<bool> UnsafeDeleteConnectionLogs(DeleteConnectionLogFilter filter) => cf6928a59974f06f9967db300a34c2127.DeleteConnectionLogs(filter);

        private Daldevel.RemoteDesktopManager.Business.Entities.DeleteInfoEntity UnsafeDeleteDataSourceSettingHistory(
            int id)
        {
            return cf6928a59974f06f9967db300a34c2127.DeleteDataSourceSettingHistory(id);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeDeleteGroupInfo(Guid id)
        {
            return cf6928a59974f06f9967db300a34c2127.DeleteGroupInfo(id);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeDeleteGroupInfoHistory(int id)
        {
            return cf6928a59974f06f9967db300a34c2127.DeleteGroupInfoHistory(id);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity UnsafeDeleteHistory(Guid? connectionId, int? historyId, DateTime? modificationTime)
        {
            return cf6928a59974f06f9967db300a34c2127.DeleteHistory(connectionId, historyId, modificationTime);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeDeleteRepository(
            Guid repositoryId, Guid? dataSourceId)
        {
            return cf6928a59974f06f9967db300a34c2127.DeleteRepository(repositoryId, dataSourceId);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeDeleteRoleInfo(Guid id)
        {
            return cf6928a59974f06f9967db300a34c2127.DeleteRoleInfo(id);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeDeleteUserInfo(Guid id)
        {
            return cf6928a59974f06f9967db300a34c2127.DeleteUserInfo(id);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeDeleteUserInfoHistory(int id)
        {
            return cf6928a59974f06f9967db300a34c2127.DeleteUserInfoHistory(id);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeDeleteUserRoamingSetting(Guid userID)
        {
            return cf6928a59974f06f9967db300a34c2127.DeleteUserRoamingSetting(userID);
        }

        #endregion

        #region Document download operations
        private Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<byte[]> UnsafeDownloadAttachmentDocument(Guid attachmentItemId)
        {
            return cf6928a59974f06f9967db300a34c2127.DownloadAttachmentDocument(attachmentItemId);
        }

        #endregion

        private Entities.SaveInfoEntity UnsafeEntriesDeleteHistory(Guid? connectionId, int? historyId, DateTime? modificationTime)
        {
            return cf6928a59974f06f9967db300a34c2127.EntriesDeleteHistory(connectionId, historyId, modificationTime);
        }

        private Entities.InfoDataEntity<RemoteCommandBatchResult> UnsafeExecuteBatchRemoteCommands(RemoteCommandBatchInput commands) => cf6928a59974f06f9967db300a34c2127.ExecuteBatchRemoteCommands(commands);

        private Entities.InfoDataEntity<RemoteCommandResult> UnsafeExecuteRemoteCommand(string remoteCommand, RemoteCommandInput commandInput) => cf6928a59974f06f9967db300a34c2127.ExecuteRemoteCommand(remoteCommand, commandInput);

        private Entities.InfoMultipleDataEntity<LogEntryEntity> UnsafeGetAdministrationLogs(LogAdministrationFilter filter) => cf6928a59974f06f9967db300a34c2127.GetAdministrationLogs(filter);

        private Entities.InfoMultipleDataEntity<AttachmentItem> UnsafeGetAttachments(string connectionId)
        {
            return cf6928a59974f06f9967db300a34c2127.GetAttachments(connectionId);
        }

        private Entities.InfoDataEntity<ConnectionStateInformationDetail> UnsafeGetCheckOut(Guid connectionid)
        {
            return cf6928a59974f06f9967db300a34c2127.GetCheckOut(connectionid);
        }

        private Entities.InfoDataEntity<CacheValues> UnsafeGetConnectionCacheIDAndVersion(Guid idUuid) => cf6928a59974f06f9967db300a34c2127.GetConnectionCacheIDAndVersion(idUuid.ToString());

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<ConnectionHandbookPage>
            UnsafeGetConnectionHandbookPage(
            Guid connectionId, Guid handbookId)
        {
            return cf6928a59974f06f9967db300a34c2127.GetConnectionHandbookPage(connectionId, handbookId);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoMultipleDataEntity<ConnectionHandbookPage>
            UnsafeGetConnectionHandbookPages(
            Guid connectionId)
        {
            return cf6928a59974f06f9967db300a34c2127.GetConnectionHandbookPages(connectionId);
        }
        #endregion
    }
}
