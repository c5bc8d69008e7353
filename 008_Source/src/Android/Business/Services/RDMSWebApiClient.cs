using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Application = Android.App.Application;
using Debug = System.Diagnostics.Debug;
using Path = System.IO.Path;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public sealed partial class RDMSWebApiClient : IRDMSClient
    {
        #region IRDMSClient Members

        public InfoDataEntity<RemoteCommandDefinition> GetRemoteCommandDefinition(string key)
        {
            // The lambda captures key, so the repository lookup happens only when ExecuteFunc runs
            // it, not when this method is entered.
            return ExecuteFunc(() => repository.GetRemoteCommandDefinition(key));
        }

        public InfoDataEntity<bool> IsRepositoryEmpty(Guid repositoryId)
        {
            return ExecuteFunc(() => repository.IsRepositoryEmpty(repositoryId));
        }

        public SaveInfoEntity LockEdit(Guid dataSourceId)
        {
            return ExecuteFunc(() => repository.LockEdit(dataSourceId));
        }

        /// <summary>
        /// Goes straight to webClient.LoginWithPartial with ExecuteFunc as its only wrapper, unlike
        /// Validate, SaveAccount and SendValidationCodeEmail.
        /// </summary>
        public InfoDataEntity<LoginEntity> LoginPartial(string dsName, RDMOLoginParameters parameters)
        {
            return ExecuteFunc(() => webClient.LoginWithPartial(dsName, parameters)); // Don't Wrap in LoginWithWrapper
        }

        public SaveInfoEntity MarkAsClosed(Guid dataSourceId)
        {
            return ExecuteFunc(() => repository.MarkAsClosed(dataSourceId));
        }

        public SaveInfoEntity MarkAsClosedRunnings(Guid dataSourceId)
        {
            return ExecuteFunc(() => repository.MarkAsClosedRunnings(dataSourceId));
        }

        public SaveInfoEntity ReleaseLockEdit(Guid dataSourceId)
        {
            return ExecuteFunc(() => repository.ReleaseLockEdit(dataSourceId));
        }

        public SaveInfoEntity ResetPassword(UserEntity user, string host)
        {
            return ExecuteFunc(() => webClient.ResetPassword(user, host));
        }

        /// <summary>
        /// Two lambdas are nested here, so SafeNetValidation runs only if LoginWithWrapper invokes
        /// the inner one, and its bool result travels back out through both wrappers.
        /// </summary>
        public InfoDataEntity<bool> Validate(string dsName, string password)
        {
            return ExecuteFunc(() => LoginWithWrapper(() => webClient.SafeNetValidation(dsName, password)));
        }

        public SaveInfoEntity SaveAccount(SaveAccountInfoEntity saveAccountInfo)
        {
            return ExecuteFunc(() => LoginWithWrapper(() => webClient.SaveAccount(saveAccountInfo)));
        }

        /// <summary>
        /// This overload takes a UserProfileModel instead of a SaveAccountInfoEntity. The compiler
        /// picks between the two by the argument's static type, and both take the same wrapped
        /// path.
        /// </summary>
        public SaveInfoEntity SaveAccount(Models.UserProfileModel saveAccountInfo)
        {
            return ExecuteFunc(() => LoginWithWrapper(() => webClient.SaveAccount(saveAccountInfo)));
        }

        /// <summary>
        /// The attachment goes through an explicit cast to AttachmentItemEntity and then through
        /// ToAttachmentItem. Both run inside the lambda, so a failed conversion surfaces while
        /// ExecuteFunc is running it, not before ExecuteFunc is called.
        /// </summary>
        public SaveInfoEntity SaveAttachment(RDMOAttachmentItem attachment)
        {
            return ExecuteFunc(() => repository.SaveAttachment(((AttachmentItemEntity)attachment).ToAttachmentItem()));
        }

        public SaveInfoEntity SaveBackupJob(BackupJobEntity backupInfo)
        {
            return ExecuteFunc(() => repository.SaveBackupJob(backupInfo));
        }

        public SaveInfoEntity SaveConnection(RDMOConnectionInfo connection)
        {
            return ExecuteFunc(() => repository.SaveConnection(connection.ToConnectionInfoEntity()));
        }

        public SaveInfoEntity SaveConnectionOverride(RDMOConnectionOverrideInfo connection)
        {
            return ExecuteFunc(() => repository.SaveConnectionOverride(connection));
        }

        /// <summary>
        /// ToEntities converts the whole array, and the result is saved in a single repository call
        /// rather than item by item.
        /// </summary>
        public SaveInfoEntity SaveConnections(RDMOConnectionInfo[] connections)
        {
            return ExecuteFunc(() => repository.SaveConnections(connections.ToEntities()));
        }

        public SaveInfoEntity SaveDataSourceSettings(RDMODataSourceSettings settings)
        {
            return ExecuteFunc(() => repository.SaveDataSourceSettings(settings.ToDataSourceSettingsEntity()));
        }

        public BaseResultEntity SaveGroupInfo(string name, RDMOGroupInfo info)
        {
            return ExecuteFunc(() => repository.SaveGroupInfo(name, info));
        }

        public SaveInfoEntity SavePersonnalConnections(string jsonContent)
        {
            return ExecuteFunc(() => repository.SavePersonnalConnections(jsonContent));
        }

        public BaseResultEntity SaveRepository(RepositoryEntity repositoryEntity)
        {
            return ExecuteFunc(() => repository.SaveRepository(repositoryEntity));
        }

        public BaseResultEntity SaveRole(RoleEntity roleEntity, SaveRoleElement element)
        {
            return ExecuteFunc(() => repository.SaveRole(roleEntity, element));
        }

        /// <summary>
        /// Unlike the single-item saves, this returns an InfoMultipleDataEntity of SaveInfoItem and
        /// passes the array to the repository without converting it.
        /// </summary>
        public InfoMultipleDataEntity<SaveInfoItem> SaveSubscriptions(SubscriptionEntity[] subscriptionEntities)
        {
            return ExecuteFunc(() => repository.SaveSubscriptions(subscriptionEntities));
        }

        public SaveInfoEntity SaveTodo(TodoEntity todoEntity)
        {
            return ExecuteFunc(() => repository.SaveTodo(todoEntity));
        }

        public SaveInfoEntity SaveTodoUsers(RDMSTodoUsers todoEntity)
        {
            return ExecuteFunc(() => repository.SaveTodoUsers(todoEntity.TodoUsersEntity()));
        }

        public BaseResultEntity SaveTwoFactorInfo(TwoFactorInfo infos)
        {
            return ExecuteFunc(() => webClient.SaveTwoFactorInfo(infos));
        }

        /// <summary>
        /// Calls the same webClient method as the overload above, adding an explicit userLogin
        /// argument. Neither overload goes through LoginWithWrapper.
        /// </summary>
        public BaseResultEntity SaveTwoFactorInfo(string userLogin, TwoFactorInfo infos)
        {
            return ExecuteFunc(() => webClient.SaveTwoFactorInfo(userLogin, infos));
        }

        public BaseResultEntity SaveUser(UserEntity user, SaveUserElement element)
        {
            return ExecuteFunc(() => repository.SaveUser(user, element));

        }

        public BaseResultEntity SaveUserRoamingSetting(Daldevel.Server.Models.UserRoamingSettingModel user)
        {
            return ExecuteFunc(() => repository.SaveUserRoamingSetting(user));
        }

        public BaseResultEntity SaveUserSettings(string userPreferences)
        {
            return ExecuteFunc(() => repository.SaveUserSettings(userPreferences));
        }

        public BaseResultEntity SendValidationCodeEmail(string lastValidationCode, string resetPasswordValidationCode)
        {
            return ExecuteFunc(() => LoginWithWrapper(() => webClient.SendValidationCodeEmail(lastValidationCode, resetPasswordValidationCode)));
        }

        /// <summary>
        /// Adds a dataSourceId argument to the call above. Both overloads are nested in
        /// LoginWithWrapper inside ExecuteFunc.
        /// </summary>
        public BaseResultEntity SendValidationCodeEmail(Guid dataSourceId, string lastValidationCode, string resetPasswordValidationCode)
        {
            return ExecuteFunc(() => LoginWithWrapper(() => webClient.SendValidationCodeEmail(dataSourceId, lastValidationCode, resetPasswordValidationCode)));
        }

        #endregion
    }
}
