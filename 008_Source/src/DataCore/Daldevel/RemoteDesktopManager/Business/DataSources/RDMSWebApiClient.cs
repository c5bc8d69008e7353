/*
 * Forwards a set of server operations to an underlying web client: SMS validation codes, history
 * truncation, user unlocking, two-factor reset, handbook page and log updates, and attachment
 * upload. Each method wraps its call in a lambda and passes it to ExecuteWithRetry, so the request
 * runs only when that helper invokes it. The method then returns whatever the helper returns.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Results;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public sealed partial class RDMSWebApiClient : IRDMSClient
    {
        #region Private helpers

        /// <summary>
        /// Covariant delegate for a parameterless call that produces a result entity. The
        /// constraint limits it to BaseResultEntity types, and out lets a call yielding a derived
        /// result be used where a base result is expected.
        /// </summary>
        private delegate T WebApiCall<out T>() where T : BaseResultEntity;

        #endregion

        #region IRDMSClient

        public InfoDataEntity<Twilio.Model.Message> SendValidationCodeSms(string phoneNumber, string countryCode)
        {
            return ExecuteWithRetry(() => webClient.SendValidationCodeSms(phoneNumber, countryCode));
        }

        /// <summary>
        /// A null userId becomes Guid.Empty through GetValueOrDefault, so the server receives an
        /// empty GUID instead of null.
        /// </summary>
        public InfoDataEntity<Twilio.Model.Message> SendValidationCodeSms(Guid? userId, string phoneNumber, string countryCode)
        {
            return ExecuteWithRetry(() => webClient.SendValidationCodeSms(userId.GetValueOrDefault(), phoneNumber, countryCode));
        }

        public SaveInfoEntity TruncateHistory(DateTime beforeDate)
        {
            return ExecuteWithRetry(() => webClient.TruncateHistory(beforeDate));
        }

        public BaseResultEntity UnlockUsers(string[] usernames)
        {
            return ExecuteWithRetry(() => Client.UnlockUsers(usernames));
        }

        public BaseResultEntity SetResetTwoFactor(string userId, bool isNewDevice)
        {
            return ExecuteWithRetry(() => Client.SetResetTwoFactor(userId, isNewDevice));
        }

        public InfoDataEntity<Connections.ConnectionHandbookPage> UpdateConnectionHandbookPage(
            Connections.ConnectionHandbookPage handbookPage)
        {
            return ExecuteWithRetry(() => Client.UpdateConnectionHandbookPage(handbookPage));
        }

        public SaveInfoEntity UpdateLogEntry(LogEntryEntity logEntryEntity)
        {
            return ExecuteWithRetry(() => Client.UpdateLogEntry(logEntryEntity));
        }

        public SaveInfoEntity UpdateLogEntryEnd(LogConnectionClosedInfo logEntryInfo)
        {
            // ToEntity runs inside the lambda, so the conversion happens each time the helper
            // invokes the call, not when this method is entered.
            return ExecuteWithRetry(() => Client.UpdateLogEntryEnd(logEntryInfo.ToEntity()));
        }

        public BaseResultEntity UpdateUserName(UserEntity userEntity)
        {
            return ExecuteWithRetry(() => Client.UpdateUserName(userEntity));
        }

        public SaveInfoEntity UploadAttachmentDocument(Guid attachmentId, byte[] documentContent)
        {
            return ExecuteWithRetry(() => Client.UploadAttachmentDocument(attachmentId, documentContent));
        }

        /// <summary>
        /// Logs at ProfilerLevel.Progress through Kernel.ProfileService, with msg appended after a
        /// fixed prefix.
        /// </summary>
        private Action<string> RESTLog = (msg) => Kernel.ProfileService.LogDebug(A.c77fc2b23e7c2c0d4830319f4ea4069ff.c3e7cfa6049f1b1d3239ae603bc5f055c(597328) + msg, ProfilerLevel.Progress);

        #endregion
    }
}
