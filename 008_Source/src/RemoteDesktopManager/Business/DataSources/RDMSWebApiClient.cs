/*
 * Private "Unsafe" operations of the RDMS web client, each forwarding one service call to the
 * underlying web client and returning its result entity unchanged. Most are one-line passthroughs
 * covering roles, users, two-factor settings, logs, check-in and check-out, deletions,
 * attachments, remote commands and connection handbook pages. A few adapt arguments first: Guids
 * become strings, and an attachment item is converted before deletion. None of these methods
 * catches exceptions itself; only the two validation-code senders route their call through
 * RunSafe.
 */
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

        /// <summary>
        /// The role list is returned exactly as WebClient.GetRoles gives it, with no filtering or
        /// caching at this layer.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Entities.InfoMultipleDataEntity<Daldevel.RemoteDesktopManager.Business.Entities.RoleEntity>
            UnsafeGetRoles() => WebClient.GetRoles();

        /// <summary>
        /// Server versions arrive as raw byte arrays and are passed on without decoding.
        /// </summary>
        private Entities.InfoMultipleDataEntity<byte[]> UnsafeGetServerVersions() => WebClient.GetServerVersions();

        private Entities.InfoMultipleDataEntity<RemoteCommandDefinition> UnsafeGetRemoteCommandDefinitions() => WebClient.GetRemoteCommandDefinitions();

        #endregion
        #region Users Methods

        /// <summary>
        /// This method calls webClient rather than WebClient, as do the two-factor type query and
        /// both validation-code senders below.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<int> UnsafeGetTwoFactorEmailInterval() => webClient.GetTwoFactorEmailInterval();

        private Entities.InfoMultipleDataEntity<TwoFactorAuthenticationType> UnsafeGetTwoFactorSupportedType() => webClient.GetTwoFactorSupportedType();

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoMultipleDataEntity<UserInfoEntity> UnsafeGetUserInfos() => WebClient.GetUserInfos();

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoMultipleDataEntity<string> UnsafeGetUserNames() => WebClient.GetUserNames();

        private Entities.InfoMultipleDataEntity<UserEntity> UnsafeGetUsers() => WebClient.GetUsers();

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoMultipleDataEntity<string> UnsafeGetUsersLocked() => WebClient.GetUsersLocked();

        private Entities.InfoMultipleDataEntity<Guid> UnsafeGetUsersWithSubscription() => WebClient.GetUsersWithSubscription();

        /// <summary>
        /// The outcome of KeepAlive is discarded, so callers reading the InfoDataEntity&lt;bool&gt;
        /// result always get null rather than a flag.
        /// </summary>
        private Entities.InfoDataEntity<bool> UnsafeKeepAlive()
        {
            WebClient.KeepAlive();

            return null;
        }

        private Entities.BaseResultEntity UnsafeSendValidationCodeEmail()
        {
            // Unlike most neighbours, the call is wrapped in a lambda and run by RunSafe, and
            // RunSafe's result is what the caller receives.
            return RunSafe(() => webClient.SendValidationCodeEmail());
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<Message> UnsafeSendValidationCodeSms()
        {
            // This follows the same RunSafe pattern as the email sender, but its result carries a
            // Message.
            return RunSafe(() => webClient.SendValidationCodeSms());
        }

        private Entities.InfoMultipleDataEntity<ServerUserType> UnsafeSupportedServerUserTypes() => WebClient.SupportedServerUserTypes();

        #endregion

        #region Log Methods

        /// <summary>
        /// The log entry is forwarded untouched, and the SaveInfoEntity reports whether the service
        /// stored it.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity UnsafeAddLogEntry(Daldevel.RemoteDesktopManager.Business.Entities.LogEntryEntity logEntry)
        {
            return WebClient.AddLogEntry(logEntry);
        }

        #endregion

        #region User management

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeAddUser(Daldevel.RemoteDesktopManager.Business.Entities.UserEntity user
            , string password)
        {
            // The password travels as a separate argument beside the user entity and is not
            // checked here, so null or empty values reach the web client as given.
            return WebClient.AddUser(user, password);
        }

        /// <summary>
        /// This overload selects the user by Guid; the next one selects by username, and both
        /// forward the same new password.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity UnsafeChangePassword(Guid userID, string password)
        {
            return WebClient.ChangePassword(userID, password);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity UnsafeChangePassword(string username, string password)
        {
            return WebClient.ChangePassword(username, password);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity UnsafeCheckIn(Guid connectionId)
        {
            return WebClient.CheckIn(connectionId);
        }

        /// <summary>
        /// A null expirationDate is forwarded as null, and the comment is passed through
        /// unvalidated.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity UnsafeCheckOut(Guid connectionId, string comment, DateTime? expirationDate)
        {
            return WebClient.CheckOut(connectionId, comment, expirationDate);
        }

        #endregion

        #region ConnectionHandbookPages

        /// <summary>
        /// The new handbook page is sent whole, and the created page comes back inside an
        /// InfoDataEntity.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<ConnectionHandbookPage> UnsafeCreateConnectionHandbookPage(ConnectionHandbookPage handbook) => WebClient.CreateConnectionHandbookPage(handbook);

        #endregion

        #region Delete Methods

        private Daldevel.RemoteDesktopManager.Business.Entities.DeleteInfoEntity UnsafeDeleteAttachment(Daldevel.RemoteDesktopManager.Business.Entities.RDMOAttachmentItem attachmentItem)
        {
            // The RDMO attachment is converted with ToAttachmentItem before the call, so the web
            // client receives an AttachmentItem rather than the business type.
            return WebClient.DeleteAttachment(attachmentItem.ToAttachmentItem());
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.DeleteInfoEntity UnsafeDeleteConnection(Connection connection)
        {
            // Only the connection's ID is sent, as its ToString form; no other field of the
            // Connection is used.
            return WebClient.DeleteConnection(connection.ID.ToString());
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.DeleteInfoEntity UnsafeDeleteConnectionHandbookHistory(
            string hashValueData)
        {
            return WebClient.DeleteConnectionHandbookHistory(hashValueData);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.DeleteInfoEntity UnsafeDeleteConnectionHandbookPage(
            Guid handbookId)
        {
            return WebClient.DeleteConnectionHandbookPage(handbookId);
        }

        /// <summary>
        /// Unlike the other deletes, this returns InfoDataEntity&lt;bool&gt; rather than
        /// DeleteInfoEntity.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<bool> UnsafeDeleteConnectionLogs(DeleteConnectionLogFilter filter) => WebClient.DeleteConnectionLogs(filter);

        private Daldevel.RemoteDesktopManager.Business.Entities.DeleteInfoEntity UnsafeDeleteDataSourceSettingHistory(
            int id)
        {
            return WebClient.DeleteDataSourceSettingHistory(id);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeDeleteGroupInfo(Guid id)
        {
            return WebClient.DeleteGroupInfo(id);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeDeleteGroupInfoHistory(int id)
        {
            return WebClient.DeleteGroupInfoHistory(id);
        }

        /// <summary>
        /// All three selectors are nullable and forwarded as given; how they combine is left to the
        /// web client.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity UnsafeDeleteHistory(Guid? connectionId, int? historyId, DateTime? modificationTime)
        {
            return WebClient.DeleteHistory(connectionId, historyId, modificationTime);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeDeleteRepository(
            Guid repositoryId, Guid? dataSourceId)
        {
            // A null dataSourceId is passed through unchanged alongside the required repositoryId.
            return WebClient.DeleteRepository(repositoryId, dataSourceId);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeDeleteRoleInfo(Guid id)
        {
            return WebClient.DeleteRoleInfo(id);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeDeleteUserInfo(Guid id)
        {
            return WebClient.DeleteUserInfo(id);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeDeleteUserInfoHistory(int id)
        {
            return WebClient.DeleteUserInfoHistory(id);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity UnsafeDeleteUserRoamingSetting(Guid userID)
        {
            return WebClient.DeleteUserRoamingSetting(userID);
        }

        #endregion

        #region Document download operations
        /// <summary>
        /// The document content comes back as a byte array inside an InfoDataEntity, identified
        /// only by the attachment item's Guid.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<byte[]> UnsafeDownloadAttachmentDocument(Guid attachmentItemId)
        {
            return WebClient.DownloadAttachmentDocument(attachmentItemId);
        }

        #endregion

        /// <summary>
        /// This has the same parameters as UnsafeDeleteHistory but calls EntriesDeleteHistory, so
        /// the two must not be swapped.
        /// </summary>
        private Entities.SaveInfoEntity UnsafeEntriesDeleteHistory(Guid? connectionId, int? historyId, DateTime? modificationTime)
        {
            return WebClient.EntriesDeleteHistory(connectionId, historyId, modificationTime);
        }

        /// <summary>
        /// The whole batch goes out in one call, and one RemoteCommandBatchResult comes back.
        /// </summary>
        private Entities.InfoDataEntity<RemoteCommandBatchResult> UnsafeExecuteBatchRemoteCommands(RemoteCommandBatchInput commands) => WebClient.ExecuteBatchRemoteCommands(commands);

        /// <summary>
        /// The command is named by a string, while its arguments travel separately in commandInput.
        /// </summary>
        private Entities.InfoDataEntity<RemoteCommandResult> UnsafeExecuteRemoteCommand(string remoteCommand, RemoteCommandInput commandInput) => WebClient.ExecuteRemoteCommand(remoteCommand, commandInput);

        private Entities.InfoMultipleDataEntity<LogEntryEntity> UnsafeGetAdministrationLogs(LogAdministrationFilter filter) => WebClient.GetAdministrationLogs(filter);

        /// <summary>
        /// Here connectionId is already a string, unlike the Guid parameters of the handbook
        /// methods below.
        /// </summary>
        private Entities.InfoMultipleDataEntity<AttachmentItem> UnsafeGetAttachments(string connectionId)
        {
            return WebClient.GetAttachments(connectionId);
        }

        private Entities.InfoDataEntity<ConnectionStateInformationDetail> UnsafeGetCheckOut(Guid connectionid)
        {
            return WebClient.GetCheckOut(connectionid);
        }

        /// <summary>
        /// The Guid is converted with its default ToString format, 36 characters with hyphens,
        /// before the call.
        /// </summary>
        private Entities.InfoDataEntity<CacheValues> UnsafeGetConnectionCacheIDAndVersion(Guid idUuid) => WebClient.GetConnectionCacheIDAndVersion(idUuid.ToString());

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<ConnectionHandbookPage>
            UnsafeGetConnectionHandbookPage(
            Guid connectionId, Guid handbookId)
        {
            // A page is looked up by both its connection and its own id, so a handbookId alone is
            // not enough.
            return WebClient.GetConnectionHandbookPage(connectionId, handbookId);
        }

        private Daldevel.RemoteDesktopManager.Business.Entities.InfoMultipleDataEntity<ConnectionHandbookPage>
            UnsafeGetConnectionHandbookPages(
            Guid connectionId)
        {
            // All handbook pages of one connection are returned as a multiple-data entity.
            return WebClient.GetConnectionHandbookPages(connectionId);
        }
        #endregion
    }
}
