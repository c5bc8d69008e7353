/*
 * Exposes the server's REST endpoints as typed calls. Each public method picks a route from
 * WebMethods, formats any IDs into it, and passes the body to the inherited GET/POST/PUT/DELETE
 * helpers, which return InfoDataEntity, InfoMultipleDataEntity, SaveInfoEntity or DeleteInfoEntity
 * results. Secrets are passed through SessionEncrypt and SessionDecrypt with the inherited
 * SessionKey. Login sets up that key and the TokenId, so it must run before any call that relies
 * on session encryption. When the server publishes a public key, fetched once and cached by
 * ServerPublicKey, the key is wrapped with RSA; otherwise a 3DES encoding of the password is sent
 * instead. Some operations retry on a second route after a WebException, and the data source
 * settings calls choose their route from SupportsNewDataSourceSettingsAPI.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;

using Daldevel.Server.Models;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Business.Twilio.Model;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using CacheValues = Daldevel.RemoteDesktopManager.Business.Entities.CacheValues;

namespace Daldevel.Server.ApiWrapper {
    /// <summary>
    /// Derives from RestClient, so every request goes through the inherited verb helpers. Besides a
    /// few flags, the class itself holds only the cached server key; the token and session key are
    /// inherited state that it reads and writes.
    /// </summary>
    public class RDMSWebClient : RestClient {
        #region Fields

        /// <summary>
        /// Read by SetRequestHeaders. It is false by default, so no extra header is added until a
        /// caller enables it.
        /// </summary>
        private bool m_profilerEnabled;
        /// <summary>
        /// Holds the result of the first successful ServerPublicKey lookup. It stays null when the
        /// server information carried no key.
        /// </summary>
        private PublicKey m_serverPublicKey;
        /// <summary>
        /// Set once the lookup has returned, so a null key is cached too and the server information
        /// is not requested again.
        /// </summary>
        private bool m_serverPublicKeyLoaded;
        /// <summary>
        /// Only stored and exposed through UserCanceled; nothing in this class reads it.
        /// </summary>
        private bool m_userCanceled;
        /// <summary>
        /// Defaults to false, so every data source settings method uses the older routes until a
        /// caller sets the property.
        /// </summary>
        private bool m_supportsNewDataSourceSettingsAPI;

        #endregion

        #region Contructors

        /// <summary>
        /// Only passes the base address to RestClient; no login, key exchange or server request
        /// happens here.
        /// </summary>
        public RDMSWebClient(string baseAddress) : base(baseAddress) {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sends a PUT with no body and returns the server's save result unchanged.
        /// </summary>
        public SaveInfoEntity BackupNow() {
            var info = PutRequest(WebMethods.BackupNow);
            return info;
        }

        /// <summary>
        /// Returns the backup job in Data, wrapped in the usual result envelope.
        /// </summary>
        public InfoDataEntity<BackupJobEntity> GetBackupJob() {
            return GetInfoDataRequest<BackupJobEntity>(WebMethods.BackupJob);
        }

        /// <summary>
        /// The backup job ID goes in the request body, not in the route, through the from-body
        /// multiple-data helper.
        /// </summary>
        public InfoMultipleDataEntity<BackupLogEntity> GetDatabaseBackupLogs(string backupJobId) {
            return GetInfoMultipleFromBodyDataRequest<string, BackupLogEntity>(WebMethods.GetBackupLog, backupJobId);
        }

        /// <summary>
        /// Sends the whole job entity as the PUT body.
        /// </summary>
        public SaveInfoEntity SaveBackupJob(BackupJobEntity backupJob) {
            return PutRequest(WebMethods.BackupJobPut, backupJob);
        }

        /// <summary>
        /// Wraps the given elements in an InvalidateServerCacheEntity, so the server receives them
        /// under ElementToInvalidate.
        /// </summary>
        public SaveInfoEntity InvalidateCacheElement(ServerCacheElement elements) {
            var info = PostRequest(WebMethods.CacheElement, new InvalidateServerCacheEntity {
                ElementToInvalidate = elements
            });
            return info;
        }

        /// <summary>
        /// Lists the two-factor types the server reports as available.
        /// </summary>
        public InfoMultipleDataEntity<TwoFactorAuthenticationType> GetTwoFactorAvailable() {
            return GetInfoMultipleDataRequest<TwoFactorAuthenticationType>(WebMethods.TwoFactorAvailable);
        }

        /// <summary>
        /// Creation goes through the from-body data helper, so the page the server returns comes
        /// back in Data.
        /// </summary>
        public InfoDataEntity<ConnectionHandbookPage> CreateConnectionHandbookPage(ConnectionHandbookPage connectionHandbookPage) {
            return GetInfoDataFromBodyRequest<ConnectionHandbookPage, ConnectionHandbookPage>(WebMethods.ConnectionHandbookPage, connectionHandbookPage);
        }

        public DeleteInfoEntity DeleteConnectionHandbookHistory(string historyID) {
            // The history ID string is formatted into the route as given.
            return DeleteRequest(String.Format(WebMethods.ConnectionHandbookHistory, historyID));
        }

        public DeleteInfoEntity DeleteConnectionHandbookPage(Guid pageID) {
            // Unlike the history delete above, this one takes a Guid page ID.
            return DeleteRequest(String.Format(WebMethods.ConnectionHandbookPageById, pageID));
        }

        public InfoMultipleDataEntity<ConnectionHandbookPageHistory> GetConnectionHandbookPagesHistory(Guid connectionID) {
            // The connection ID in the route picks whose page histories are listed.
            return GetInfoMultipleDataRequest<ConnectionHandbookPageHistory>(String.Format(WebMethods.ConnectionHandbookHistories, connectionID));
        }

        public InfoDataEntity<ConnectionHandbookPage> GetConnectionHandbookPage(Guid connectionID, Guid pageID) {
            // Both IDs are placed in the route in the order the format string expects: connection
            // first, then page.
            return GetInfoDataRequest<ConnectionHandbookPage>(String.Format(WebMethods.ConnectionHandbookPageGet, connectionID, pageID));
        }

        public InfoMultipleDataEntity<ConnectionHandbookPageSummary> GetConnectionHandbookPagesSummary(Guid connectionID) {
            // Returns summaries, not full pages; GetConnectionHandbookPages below returns full
            // page entities for the same connection.
            return GetInfoMultipleDataRequest<ConnectionHandbookPageSummary>(String.Format(WebMethods.ConnectionHandbookSummary, connectionID));
        }

        public InfoMultipleDataEntity<ConnectionHandbookPage> GetConnectionHandbookPages(Guid connectionID) {
            return GetInfoMultipleDataRequest<ConnectionHandbookPage>(String.Format(WebMethods.ConnectionHandbooks, connectionID));
        }

        public InfoDataEntity<ConnectionHandbookPage> UpdateConnectionHandbookPage(ConnectionHandbookPage connectionHandbookPage) {
            // Uses the generic PutRequest overload, so the reply is read as an InfoDataEntity
            // holding the updated page rather than a plain SaveInfoEntity.
            return PutRequest<ConnectionHandbookPage, InfoDataEntity<ConnectionHandbookPage>>(WebMethods.ConnectionHandbooksPut, connectionHandbookPage);
        }

        public InfoDataEntity<RemoteCommandBatchResult> ExecuteBatchRemoteCommands(RemoteCommandBatchInput input) {
            // The whole batch goes in one request body, and the combined result comes back in
            // Data.
            return GetInfoDataFromBodyRequest<RemoteCommandBatchInput, RemoteCommandBatchResult>(WebMethods.CommandBatch, input);
        }

        public InfoDataEntity<RemoteCommandResult> ExecuteRemoteCommand(string commandName, RemoteCommandInput input) {
            // The command name goes into the route and the input object into the body.
            return GetInfoDataFromBodyRequest<RemoteCommandInput, RemoteCommandResult>(String.Format(WebMethods.CommandExecute, commandName), input);
        }

        public InfoDataEntity<RemoteCommandDefinition> GetRemoteCommandDefinition(string commandName) {
            // Looks up one command definition by the name formatted into the route.
            return GetInfoDataRequest<RemoteCommandDefinition>(String.Format(WebMethods.CommandGetDefinition, commandName));
        }

        public InfoMultipleDataEntity<RemoteCommandDefinition> GetRemoteCommandDefinitions() {
            return GetInfoMultipleDataRequest<RemoteCommandDefinition>(WebMethods.CommandGetDefinitions);
        }

        public InfoDataEntity<string> GetRepositoryName(Guid repositoryID) {
            // The only route here formatted with InvariantCulture; for a Guid argument the text is
            // the same either way.
            return GetInfoDataRequest<string>(String.Format(CultureInfo.InvariantCulture, WebMethods.GetRepositoryName, repositoryID));
        }

        public SaveInfoEntity CheckIn(Guid connectionID) {
            // A PUT with no body; the connection is identified only by the route.
            return PutRequest(String.Format(WebMethods.CheckIn, connectionID));
        }

        public SaveInfoEntity CheckOut(Guid connectionID, string comment, DateTime? expirationDate) {
            // All three values are posted together in one CheckOutParameters body. A null
            // expirationDate is carried as a null property.
            return PostRequest(WebMethods.CheckOut, new CheckOutParameters {
                ConnectionID = connectionID,
                Comment = comment,
                ExpirationDate = expirationDate,
            });
        }

        public DeleteInfoEntity DeleteConnection(string connectionID) {
            // Takes the connection ID as a string and formats it into the route unchanged.
            return DeleteRequest(String.Format(WebMethods.DeleteConnection, connectionID));
        }

        public SaveInfoEntity DeleteHistory(Guid? connectionID, int? historyID, DateTime? date) {
            // Every argument may be null. Each one converts to a JSON value, so all three keys are
            // always present in the body, with null where no value was given.
            var dic = new JObject {
                {"ConnectionID", connectionID},
                {"HistoryID", historyID},
                {"Date", date}
            };

            // Posted to the DeleteHistory route; EntriesDeleteHistory sends the same body shape to
            // a different route.
            return PostRequest(WebMethods.DeleteHistory, dic);
        }

        public SaveInfoEntity EntriesDeleteHistory(Guid? connectionID, int? historyID, DateTime? date) {
            // Same three-key body as DeleteHistory, with nulls kept as JSON nulls.
            var dic = new JObject {
                {"ConnectionID", connectionID},
                {"HistoryID", historyID},
                {"Date", date}
            };

            // Only the route differs from DeleteHistory.
            return PostRequest(WebMethods.DeleteEntriesHistory, dic);
        }

        public InfoMultipleDataEntity<ConnectionStateInformation> GetAllConnectionStates() {
            return GetInfoMultipleDataRequest<ConnectionStateInformation>(WebMethods.GetAllConnectionStates);
        }

        public InfoDataEntity<ConnectionStateInformationDetail> GetCheckOut(Guid connectionID) {
            // Returns the detailed check-out state for one connection.
            return GetInfoDataRequest<ConnectionStateInformationDetail>(String.Format(WebMethods.GetCheckOut, connectionID));
        }

        public InfoDataEntity<String> GetConnectionCacheID() {
            // GetConnectionCacheIDAndVersion below returns the ID together with a version for a
            // given data source.
            return GetInfoDataRequest<String>(WebMethods.GetConnectionCacheID);
        }

        public InfoDataEntity<CacheValues> GetConnectionCacheIDAndVersion(string dataSourceID) {
            // The data source ID string is formatted into the route unchanged.
            return GetInfoDataRequest<CacheValues>(String.Format(WebMethods.GetConnectionCacheIDAndVersion, dataSourceID));
        }

        public InfoDataEntity<DataSourceInfoEntity> GetDataSourceInfo() {
            return GetInfoDataRequest<DataSourceInfoEntity>(WebMethods.GetDataSourceInfo);
        }

        public InfoMultipleDataEntity<string> GetGroupNames() {
            return GetInfoMultipleDataRequest<String>(WebMethods.GetGroupNames);
        }

        public InfoMultipleDataEntity<ConnectionHistoryEntity> GetHistory(Guid connectionID) {
            // Lists the history entries of one connection; GetHistoryData fetches the content of
            // one entry.
            return GetInfoMultipleDataRequest<ConnectionHistoryEntity>(String.Format(WebMethods.GetHistory, connectionID));
        }

        public InfoDataEntity<String> GetHistoryData(Guid connectionID, int historyID) {
            // Both the connection and the numeric history ID go into the route.
            return GetInfoDataRequest<String>(String.Format(WebMethods.GetHistoryData, connectionID, historyID));
        }

        public InfoMultipleDataEntity<ConnectionHistoryEntity> GetHistoryDeleted() {
            return GetInfoMultipleDataRequest<ConnectionHistoryEntity>(WebMethods.GetHistoryDeleted);
        }

        public InfoDataEntity<ConnectionStateInformationDetail> GetLockEdit(Guid connectionID) {
            // Returns the edit-lock state detail for one connection, in the same detail type as
            // GetCheckOut.
            return GetInfoDataRequest<ConnectionStateInformationDetail>(String.Format(WebMethods.GetLockEdit, connectionID));
        }

        public InfoMultipleDataEntity<string> GetMachineNames() {
            return GetInfoMultipleDataRequest<String>(WebMethods.GetMachineNames);
        }

        public InfoDataEntity<byte[]> GetMaxSessionVersion(string datasourceID) {
            // The version comes back as raw bytes in Data, keyed by the data source ID in the
            // route.
            return GetInfoDataRequest<byte []>(String.Format(WebMethods.GetMaxSessionVersion, datasourceID));
        }

        public InfoMultipleDataEntity<ConnectionLogEntity> GetOpenedConnectionInfo(Guid connectionID) {
            return GetInfoMultipleDataRequest<ConnectionLogEntity>(String.Format(WebMethods.GetOpenedConnectionInfo, connectionID));
        }

        public InfoMultipleDataEntity<ConnectionLogEntity> GetOpenedConnections() {
            return GetInfoMultipleDataRequest<ConnectionLogEntity>(WebMethods.GetOpenedConnections);
        }

        public InfoDataEntity<String> GetPersonnalConnectionCacheID() {
            return GetInfoDataRequest<String>(WebMethods.GetPersonnalConnectionCacheID);
        }

        public InfoDataEntity<String> GetPersonnalConnections() {
            return GetInfoDataRequest<string>(WebMethods.GetPersonnalConnections);
        }

        public InfoMultipleDataEntity<byte []> GetServerVersions() {
            // Each element of Data is a byte array.
            return GetInfoMultipleDataRequest<byte[]>(WebMethods.GetServerVersions);
        }

        public InfoDataEntity<string> GetServerTime(Guid check) {
            // Data arrives as Base64 of session-encrypted bytes. It is decoded, decrypted with the
            // session key and encoded to Base64 again, so callers receive Base64 of the plain
            // bytes. If Data is null it is returned untouched; a string that is not valid Base64
            // makes Convert.FromBase64String throw FormatException.
            var info = GetInfoDataRequest<string>(String.Format(WebMethods.GetServerTime, check));
            if (info.Data != null)
                info.Data = Convert.ToBase64String(SessionDecrypt(Convert.FromBase64String(info.Data)));
            return info;
        }

        public InfoMultipleDataEntity<string> GetUserNames() {
            return GetInfoMultipleDataRequest<string>(WebMethods.GetUserNames);
        }

        public void KeepAlive() {
            // keepalive do not need any paremeter
            InfoDataEntity<string> alive = GetInfoDataRequest<string>(WebMethods.KeepAlive);
        }

        public SaveInfoEntity LockEdit(Guid connectionID) {
            // Posts with no body to the LockUnlockConnection route; ReleaseLockEdit below uses a
            // PUT to its own route.
            return PostRequest(String.Format(WebMethods.LockUnlockConnection, connectionID));
        }

        public SaveInfoEntity MarkAsClosed(Guid connectionID) {
            return PutRequest(String.Format(WebMethods.MarkAsClosedRunnings, connectionID));
        }

        public SaveInfoEntity MarkAsClosedRunnings(Guid connectionID) {
            return PutRequest(String.Format(WebMethods.MarkAsClosedRunning, connectionID));
        }

        public SaveInfoEntity ReleaseLockEdit(Guid connectionID) {
            // A PUT with no body, identified only by the connection ID in the route.
            return PutRequest(String.Format(WebMethods.ReleaseLockEdit, connectionID));
        }

        public SaveInfoEntity SaveConnection(ConnectionInfoEntity connectionInfo) {
            // Sends the whole connection entity as the PUT body.
            return PutRequest(WebMethods.SaveConnection, connectionInfo);
        }

        public SaveInfoEntity SaveConnectionOverride(ConnectionOverrideInfoEntity connectionOverrideInfo) {
            // Only a WebException triggers the retry. The fallback route is built by formatting
            // the entity itself into it, so its ToString output fills any placeholder. Other
            // exceptions, and any failure of the fallback request, propagate to the caller.
            try {
                return PutRequest(WebMethods.SaveConnectionOverride, connectionOverrideInfo);
            }
            catch (WebException) {
                // fallback
                return PutRequest(String.Format(WebMethods.SaveConnectionOverride_Fallback, connectionOverrideInfo), connectionOverrideInfo);
            }
        }

        public SaveInfoEntity SaveConnections(ConnectionInfoEntity[] connectionInfos) {
            // The array is sent in one PUT body, not as one request per connection.
            return PutRequest(WebMethods.SaveConnections, connectionInfos);
        }

        public SaveInfoEntity SavePersonnalConnections(string content) {
            // The content string is sent as the body as given.
            return PutRequest(WebMethods.SavePersonnalConnections, content);
        }

        public SaveInfoEntity TruncateHistory(DateTime date) {
            // Only ModifiedDate is set on the filter before it is posted.
            var filter = new TruncateHistoryFilter {
                ModifiedDate = date,
            };

            return PostRequest(WebMethods.HistoryTruncate, filter);
        }

        //attachment
        public DeleteInfoEntity DeleteAttachment(AttachmentItem attachmentItem) {
            // The route is built from attachmentItem.ID, so a null item throws
            // NullReferenceException before any request is made.
            return DeleteRequest(String.Format(WebMethods.GetEmbeddedAttachmentID, attachmentItem.ID));
        }

        public InfoDataEntity<Byte []> DownloadAttachmentDocument(Guid attachmentID) {
            byte [] data;

            try {
                // Reads the raw response bytes rather than a JSON result envelope.
                data = GetRawData(String.Format(WebMethods.AttachmentDocument, attachmentID));
            }
            catch (WebException e) {
                // Response is null for failures that produced no HTTP reply, such as a failed
                // connection, and those go straight to the rethrow.
                var ex = e.Response as HttpWebResponse;
                if (ex != null) {
                    var responseCode = ex.StatusCode;
                    if (responseCode == HttpStatusCode.Forbidden) {
                        // Only a 403 reply becomes a returned AccessDenied result instead of an
                        // exception.
                        return new InfoDataEntity<Byte[]>(new SaveInfoEntity(SaveResult.AccessDenied));
                    }
                }
                // A bare throw keeps the original stack trace for every other failure.
                throw;
            }

            // The downloaded body is session-encrypted, so it is decrypted with the current
            // session key before it is wrapped as Data.
            return new InfoDataEntity<byte[]>(SessionDecrypt(data));
        }

        public InfoMultipleDataEntity<AttachmentItem> GetAttachments(string connectionId) {
            return GetInfoMultipleDataRequest<AttachmentItem>(String.Format(WebMethods.GetAttachments, connectionId));
        }

        public InfoDataEntity<String> GetEmbeddedAttachment(string connectionID, string privateAttachmentType) {
            // Sends the same two-key body as GetPrivateAttachments, but to a different route, and
            // returns a single string instead of a list.
            var body = new JObject {
                {"ConnectionID", connectionID},
                {"Type", privateAttachmentType},
            };

            return GetInfoDataFromBodyRequest<JObject, String>(WebMethods.GetPrivateAttachments, body);
        }

        public InfoMultipleDataEntity<AttachmentItem> GetPrivateAttachments(string connectionID, string privateAttachmentType) {
            var body = new JObject {
                {"ConnectionID", connectionID},
                {"Type", privateAttachmentType},
            };
            // Uses the from-body multiple-data helper on the V2 route, so the list comes back in
            // Data.
            return GetInfoMultipleFromBodyDataRequest<JObject, AttachmentItem>(WebMethods.GetPrivateAttachmentsV2, body);
        }

        public SaveInfoEntity SaveAttachment(AttachmentItem attachment) {
            // Posts the attachment metadata; the document bytes go separately through
            // UploadAttachmentDocument.
            return PostRequest(WebMethods.AttachmentsPost, attachment);
        }

        public SaveInfoEntity UploadAttachmentDocument(Guid attachmentID, byte [] content) {
            // Encrypts with the session key before upload; this is the inverse of the decryption
            // in DownloadAttachmentDocument.
            byte [] data = SessionEncrypt(content);

            // The null third argument is passed to the raw-data helper as given.
            return PostRawData<SaveInfoEntity>(String.Format(WebMethods.AttachmentDocument, attachmentID), data, null);
        }

        #endregion

        #region Properties

        public bool ProfilerEnabled {
            get { return m_profilerEnabled; }
            set { m_profilerEnabled = value; }
        }

        /// <summary>
        /// Loads the key lazily on first read. PreparesSessionKeyAndPassword reads it, so the first
        /// login or GetCurrentUser call triggers a server information request.
        /// </summary>
        public PublicKey ServerPublicKey {
            get {
                if (!m_serverPublicKeyLoaded ) {
                    var info = GetServerInformation();
                    // The flag is set only after the call returns. If GetServerInformation throws,
                    // the flag stays false and the next read tries again.
                    m_serverPublicKeyLoaded = true;
                    // A null result or null Data gives a null key, which sends password
                    // preparation down the non-RSA branch.
                    m_serverPublicKey = (info != null && info.Data != null) ? info.Data.PublicKey : null;
                }

                return m_serverPublicKey;
            }
        }

        public bool UserCanceled {
            get { return m_userCanceled; }
            set { m_userCanceled = value; }
        }

        /// <summary>
        /// Overrides the RestClient header hook. It does nothing for a null request or while
        /// ProfilerEnabled is false; otherwise it adds Cache-Control: no-cache.
        /// </summary>
        protected override void SetRequestHeaders(HttpWebRequest request) {

            if (request == null)
                return;

            if (!ProfilerEnabled)
                return;

            request.Headers.Add("Cache-Control", "no-cache");

        }

        /// <summary>
        /// Used only as input to the MD5 digest in the non-RSA branch of
        /// PreparesSessionKeyAndPassword.
        /// </summary>
        private static string DefaultPassPhrase() {
            return "PuCU5sDXSACGrCNdGcvnPduEKZwyNxba";
        }

        /// <summary>
        /// Replaces IntegrationKey, SecretKey, ApiHostname and DuoUsername in place with the output
        /// of SessionDecrypt. GetDuoSettings calls it only for the encrypted route.
        /// </summary>
        private void EncryptDuoSettings(DuoSettingsEntity entry) {
            entry.IntegrationKey = SessionDecrypt(entry.IntegrationKey);
            entry.SecretKey = SessionDecrypt(entry.SecretKey);
            entry.ApiHostname = SessionDecrypt(entry.ApiHostname);
            entry.DuoUsername = SessionDecrypt(entry.DuoUsername);
        }

        /// <summary>
        /// Encrypts the password with the session key.
        /// </summary>
        private string PreparesAndEncryptsPassword(string password, byte[] sessionKey) {
            // A null, empty or whitespace password gives null, so the server receives no
            // ciphertext at all.
            if (String.IsNullOrWhiteSpace(password))
                return null;

            // Encrypts the UTF-8 bytes with AES and an IV under the given key, then renders the
            // result as a hex string.
            return (StringUtils.ByteArrayToHexString(EncryptionUtils.AesWithIVEncrypt(Encoding.UTF8.GetBytes(password), sessionKey)));
        }

        /// <summary>
        /// Fills SafePassword, and SafeSessionKey when RSA is used, on the given parameters and
        /// clears Password on success. It returns the session key to be stored, or null. Callers
        /// must serialize the parameters only after this call, so that the plain password is not
        /// sent.
        /// </summary>
        private byte[] PreparesSessionKeyAndPassword(RDMOLoginParameters loginInfos) {
            // Starts from the existing SessionKey, so a later login keeps the same key instead of
            // creating a new one.
            byte[] sessionKey = SessionKey;
            if (ServerPublicKey != null) {
                if (ArrayUtils.IsNullOrEmpty(sessionKey)) {
                    // A key is generated only when none exists. AesCryptoServiceProvider's default
                    // key size is 256 bits, so the new key is 32 bytes.
                    using (var symmetric = new AesCryptoServiceProvider()) {
                        symmetric.GenerateKey();
                        sessionKey = symmetric.Key;
                    }
                }

                // The password is encrypted under the session key that is about to be RSA-wrapped.
                loginInfos.SafePassword = PreparesAndEncryptsPassword(loginInfos.Password, sessionKey);
                // Cleared so that only SafePassword is serialized into the request.
                loginInfos.Password = null;

                using (RSACryptoServiceProvider cryptService = new RSACryptoServiceProvider()) {
                    // The server publishes its exponent and modulus as hex strings; they are
                    // converted to bytes for ImportParameters.
                    RSAParameters param =
                        new RSAParameters {
                            Exponent = StringUtils.HexStringToByteArray(ServerPublicKey.Exponent),
                            Modulus = StringUtils.HexStringToByteArray(ServerPublicKey.Modulus)
                        };
                    cryptService.ImportParameters(param);
                    // The key is sent as hex text, not raw bytes. For example, a 32-byte key
                    // becomes 64 hex characters, hence 64 ASCII bytes, which is within the
                    // 245-byte limit that PKCS#1 v1.5 padding leaves with a 2048-bit modulus.
                    string strSessionKey = StringUtils.ByteArrayToHexString(sessionKey);
                    byte[] secretkey = Encoding.ASCII.GetBytes(strSessionKey);
                    // false selects PKCS#1 v1.5 padding instead of OAEP; the ciphertext is sent
                    // hex-encoded.
                    loginInfos.SafeSessionKey = StringUtils.ByteArrayToHexString(cryptService.Encrypt(secretkey, false));
                }
            }
            else {
                // With no password there is nothing to encode. SafePassword copies the null or
                // empty value, and null is returned even if a SessionKey exists, so Login then
                // stores a null key.
                if (String.IsNullOrEmpty(loginInfos.Password)) {
                    loginInfos.SafePassword = loginInfos.Password;
                    return null;
                }
                try {
                    TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider =
                    new TripleDESCryptoServiceProvider();

                    // compute hash digest
                    Byte[] hash = new MD5CryptoServiceProvider().ComputeHash(Encoding.ASCII.GetBytes(DefaultPassPhrase()));

                    // set crypto provider key to hash digest and mode
                    tripleDESCryptoServiceProvider.Key = hash;
                    // ECB needs no IV, so the server can decode with the passphrase alone.
                    tripleDESCryptoServiceProvider.Mode = CipherMode.ECB;

                    // compute encrypted text
                    Byte[] publicKey = Encoding.UTF8.GetBytes(loginInfos.Password);

                    // The 3DES ciphertext of the UTF-8 password is sent Base64-encoded.
                    loginInfos.SafePassword = Convert.ToBase64String(tripleDESCryptoServiceProvider.CreateEncryptor()
                                                        .TransformFinalBlock(publicKey, 0, publicKey.Length));

                    loginInfos.Password = null;
                }
                catch (Exception) {
                    // Any failure returns null. Because the clear comes after the failing step,
                    // Password can stay set on the parameters.
                    return null;
                }
            }

            // On the non-RSA path this is the unchanged existing SessionKey, which may be null.
            return sessionKey;
        }

        #endregion

        #region New commands

        public SaveInfoEntity AddLogEntry(LogEntryEntity logEntry) {
            // Posts a new log entry; UpdateLogEntry and UpdateLogEntryEnd change it later.
            return PostRequest(WebMethods.AddLog, logEntry);
        }

        public InfoDataEntity<bool> DeleteConnectionLogs(DeleteConnectionLogFilter filter) {
            // The filter goes in the request body, and Data reports the server's boolean outcome.
            return GetInfoDataFromBodyRequest<DeleteConnectionLogFilter, bool>(WebMethods.ConnectionLogDelete, filter);
        }

        public InfoMultipleDataEntity<LogEntryEntity> GetAdministrationLogs(LogAdministrationFilter logFilter) {
            // The administration log filter goes in the request body, and the matching entries
            // come back in Data.
            return GetInfoMultipleFromBodyDataRequest<LogAdministrationFilter, LogEntryEntity>(WebMethods.AdministrationLogs, logFilter);
        }

        public InfoDataEntity<string> GetConnectionLogsBackup(DeleteConnectionLogFilter filter) {
            // Takes the same filter type as DeleteConnectionLogs, but returns the backup content
            // as a string.
            return GetInfoDataFromBodyRequest<DeleteConnectionLogFilter, String>(WebMethods.ConnectionLogBackup, filter);
        }

        public InfoMultipleDataEntity<LogEntryEntity> GetLogEntries(LogFilterEntity logFilter) {
            // The filter object goes in the request body rather than the route.
            return GetInfoMultipleFromBodyDataRequest<LogFilterEntity, LogEntryEntity>(WebMethods.LogEntries, logFilter);
        }

        public InfoMultipleDataEntity<string> GetLoggedUserNames() {
            return GetInfoMultipleDataRequest<String>(WebMethods.GetLoggedUserNames);
        }

        public InfoMultipleDataEntity<LoginAttemptEntity> GetLoginAttempt(LoginAttemptFilterEntity filter) {
            // The filter is sent as the request body, and the matching attempts come back as a
            // list.
            return GetInfoMultipleFromBodyDataRequest<LoginAttemptFilterEntity, LoginAttemptEntity>(WebMethods.GetLoginAttempt, filter);
        }

        public InfoMultipleDataEntity<LogMessageEntity> GetLogMessages(LogServerFilter filterMessage) {
            // The server log filter is sent in the body, and the messages come back as a list.
            return GetInfoMultipleFromBodyDataRequest<LogServerFilter, LogMessageEntity>(WebMethods.LogMessages, filterMessage);
        }

        public InfoMultipleDataEntity<string> GetLogProfilers() {
            return GetInfoMultipleDataRequest<String>(WebMethods.GetLogProfilers);
        }

        public SaveInfoEntity UpdateLogEntry(LogEntryEntity logEntry) {
            // Sends the whole entry as a PUT body.
            return PutRequest(WebMethods.UpdateLog, logEntry);
        }

        public SaveInfoEntity UpdateLogEntryEnd(UpdateLogEntryEntity logEntry) {
            // Posts an UpdateLogEntryEntity, a different body type from UpdateLogEntry, to its own
            // route.
            return PostRequest(WebMethods.UpdateLogEnd, logEntry);
        }

        #endregion

        #region ChangePassword

        /// <summary>
        /// The ID is sent in the OldPassword field as its string form.
        /// </summary>
        public SaveInfoEntity ChangePassword(Guid changePasswordID, string newPassword) {
            JObject dic = null;
            // The encrypted attempt is made only when a session key exists. Any exception in it is
            // swallowed and the plain fallback is sent instead; a non-OK result from that first
            // attempt is returned without a retry.
            if (SessionKey != null) {
                dic = new JObject {
                    {"OldPassword", changePasswordID.ToString()},
                    {"NewPassword", PreparesAndEncryptsPassword(newPassword, SessionKey)},
                };

                try {
                    return ChangePasswordPut(dic);
                }
                catch {
                    // ignored
                }
            }

            // fallback
            dic = new JObject {
                {"OldPassword", changePasswordID.ToString()},
                {"NewPassword", newPassword},
            };
            return ChangePasswordPut(dic);

        }

        /// <summary>
        /// The same two-step pattern as the Guid overload, but here both the old and the new
        /// password are encrypted under SessionKey.
        /// </summary>
        public SaveInfoEntity ChangePassword(string oldPassword, string newPassword) {
            JObject dic = null;
            if (SessionKey != null) {
                // PreparesAndEncryptsPassword turns a blank password into null, so a blank old or
                // new password is sent as null here.
                dic = new JObject {
                    {"OldPassword", PreparesAndEncryptsPassword(oldPassword, SessionKey)},
                    {"NewPassword", PreparesAndEncryptsPassword(newPassword, SessionKey)},
                };

                try {
                    return ChangePasswordPut(dic);
                }
                catch {
                    // ignored
                }
            }

            // fallback
            dic = new JObject {
                {"OldPassword", oldPassword},
                {"NewPassword", newPassword},
            };
            return ChangePasswordPut(dic);

        }

        public InfoDataEntity<bool> GenerateSendAlternateEmailValidationCode() {
            // Takes no arguments; the server reports success as a boolean in Data.
            return GetInfoDataRequest<bool>(WebMethods.TwoFactorSendAlternateEmail);
        }

        public InfoDataEntity<AccountInfoEntity> GetAccountInfo() {
            // Same Accounts route that SaveAccount(UserProfileModel) writes with a PUT.
            return GetInfoDataRequest<AccountInfoEntity>(WebMethods.Accounts);
        }

        public InfoDataEntity<ServerInformation> GetServerInformation() {
            // Also called by the ServerPublicKey getter to obtain the RSA key.
            return GetInfoDataRequest<ServerInformation>(WebMethods.Information);
        }

        public InfoDataEntity<LoginEntity> LoginRsa(string userName, RDMOLoginParameters parameters) {
            // Always uses the AuthenticationLogin route, whatever UseWindowsAuthentication is set
            // to.
            return Login(WebMethods.AuthenticationLogin, userName, parameters);
        }

        public InfoDataEntity<LoginEntity> LoginWithPartial(string userName, RDMOLoginParameters parameters) {
            // The PartialLogin suffix is appended to whichever base route UseWindowsAuthentication
            // selects.
            string endPoint = (UseWindowsAuthentication ? WebMethods.AuthenticationLoginExt : WebMethods.AuthenticationLogin) + WebMethods.PartialLogin;
            return Login(endPoint, userName, parameters);
        }

        public void LogOut() {
            try {
                // Every exception is swallowed. TokenId and SessionKey are not cleared here.
                GetInfoDataRequest<LoginEntity>(WebMethods.AuthenticationLogout);
            }
            catch {
                //Server may be down
            }
        }

        /// <summary>
        /// Reads user.UserSecurity.Name, so a null user or security object throws before any
        /// request.
        /// </summary>
        public SaveInfoEntity ResetPassword(UserEntity user, string newPassword) {
            JObject dic = null;
            // Same pattern as ChangePassword: an encrypted attempt when a key exists, any
            // exception swallowed, then a plain fallback.
            if (SessionKey != null) {
                dic = new JObject {
                    {"Name", user.UserSecurity.Name},
                    {"NewPassword", PreparesAndEncryptsPassword(newPassword, SessionKey)},
                };

                try {
                    return ResetPasswordPut(dic);
                }
                catch {
                    // ignored
                }
            }

            // fallback
            dic = new JObject {
                {"Name", user.UserSecurity.Name},
                {"NewPassword", newPassword},
            };
            return ResetPasswordPut(dic);

        }

        public SaveInfoEntity SaveAccount(SaveAccountInfoEntity accountInfo) {
            // On a WebException it retries on the fallback route, formatted with the entity's
            // ToString. A second failure propagates.
            try {
                return PutRequest(WebMethods.AccountsPut, accountInfo);
            }
            catch (WebException) {
                return PutRequest(String.Format(WebMethods.AuthenticationLogin_Fallback, accountInfo), accountInfo);
            }
        }

        public SaveInfoEntity SaveAccount(UserProfileModel account) {
            // A PUT to the same Accounts route that GetAccountInfo reads, with no fallback.
            return PutRequest(WebMethods.Accounts, account);
        }

        /// <summary>
        /// Tries a PUT first and, on a WebException only, posts the same body to the same route.
        /// Any other exception reaches ChangePassword.
        /// </summary>
        private SaveInfoEntity ChangePasswordPut(JObject pra) {
            try {
                return PutRequest(WebMethods.SecurityPassword, pra);
            }
            catch (WebException) {
                return PostRequest(WebMethods.SecurityPassword, pra);
            }
        }

        /// <summary>
        /// The only change it makes is to map a RepositoryID of "Private" to null; every other
        /// value, including null, is left as is.
        /// </summary>
        private void EncryptRDMOLoginParameters(RDMOLoginParameters loginInfos) {
            if (!String.IsNullOrWhiteSpace(loginInfos.RepositoryID)) {
                if (loginInfos.RepositoryID == "Private") {
                    loginInfos.RepositoryID = null;
                }
            }
        }

        private InfoDataEntity<LoginEntity> Login(string endPointMethodName, string userName, RDMOLoginParameters loginInfos) {
            // A null argument is replaced by empty parameters, so the preparation steps below
            // never get a null.
            loginInfos = loginInfos ?? new RDMOLoginParameters();

            // Must run before serialization, because it replaces Password with SafePassword.
            byte[] sessionKey = PreparesSessionKeyAndPassword(loginInfos);
            EncryptRDMOLoginParameters(loginInfos);

            // FromObject takes a snapshot of the parameters after both edits above.
            var dic = new JObject {
                {"Name", userName},
                {"Parameters", JObject.FromObject(loginInfos)}
            };

            InfoDataEntity<LoginEntity> info = GetInfoDataFromBodyRequest<JObject, LoginEntity>(endPointMethodName, dic);
            if (info.Data != null) {
                // TokenId changes only when the server returned login data.
                this.TokenId = info.Data.TokenId;
            }
            // Assigned whatever the outcome, so a failed login still replaces the stored key, with
            // null in the non-RSA and empty-password cases.
            this.SessionKey = sessionKey;

            return info;
        }

        /// <summary>
        /// A single PUT with no fallback, unlike ChangePasswordPut.
        /// </summary>
        private SaveInfoEntity ResetPasswordPut(JObject pra) {
            return PutRequest(WebMethods.SecurityResetPassword, pra);
        }
        #endregion

        /// <summary>
        /// Add a user to the database.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        /// <returns>The result.</returns>
        public BaseResultEntity AddUser(UserEntity user, string password) {
            // Changes the caller's entity: after this line and EncryptUser, UserAccount.Password
            // holds the session-encrypted text.
            user.UserAccount.Password = password;
            EncryptUser(user);
            return PutRequest(WebMethods.AddUser, user);
        }

        /// <summary>
        /// Delete a group
        /// </summary>
        public BaseResultEntity DeleteGroupInfo(Guid groupInfoId) {
            // The group ID is formatted into the delete route.
            return DeleteRequest(String.Format(WebMethods.GroupInfoDelete, groupInfoId));

        }

        public BaseResultEntity DeleteGroupInfoHistory(Int32 historyID) {
            // Deletes one history entry of a group, identified by its numeric ID.
            return DeleteRequest(String.Format(WebMethods.GroupInfoDeleteHistory, historyID));
        }


        /// <summary>
        /// Delete a repository
        /// </summary>
        /// <param name="repositoryId">The repository to delete</param>
        /// <param name="newRepositoryID">The new repository if existing data should be moved</param>
        /// <returns>The save result</returns>
        public BaseResultEntity DeleteRepository(Guid repositoryId, Guid? newRepositoryID) {
            // A null newRepositoryID is formatted as an empty string, so the route then carries no
            // target repository.
            return DeleteRequest(String.Format(WebMethods.DeleteRepository, repositoryId, newRepositoryID));
        }

        public BaseResultEntity DeleteRoleInfo(Guid roleInfoId) {
            // Uses the RoleInfo route with the ID formatted in; the HTTP verb is what marks this
            // as a delete.
            return DeleteRequest(String.Format(WebMethods.RoleInfo, roleInfoId));
        }

        public BaseResultEntity DeleteUserRoamingSetting(Guid settingID) {
            // The setting ID is formatted into the UserRoamingSetting route for a DELETE.
            return DeleteRequest(String.Format(WebMethods.UserRoamingSetting, settingID));
        }

        public BaseResultEntity DeleteUserInfo(Guid userInfoId) {
            // Deletes a user info entry by the Guid formatted into the route.
            return DeleteRequest(String.Format(WebMethods.UserInfoDelete, userInfoId));
        }

        public BaseResultEntity DeleteUserInfoHistory(int historyID) {
            // Deletes one user info history entry by its numeric ID.
            return DeleteRequest(String.Format(WebMethods.UserInfoDeleteHistory, historyID));
        }
        /// <summary>
        /// Generate Alternate Backup Codes
        /// </summary>
        public InfoDataEntity<string []> GenerateAlternateBackupCodes() {
            // Data holds the generated codes as a string array.
            return GetInfoDataRequest<String []>(WebMethods.GenerateAlternateBackupCodes);
        }

        /// <summary>
        /// Gets the authentication anvil settings.
        /// </summary>
        public InfoDataEntity<AuthAnvilSettingsEntity> GetAuthAnvilSettings() {
            // Returns the settings entity in Data from a plain GET.
            return GetInfoDataRequest<AuthAnvilSettingsEntity>(WebMethods.AuthAnvilSettings);
        }

        public InfoDataEntity<String> GetConnectionOverridesHash() {
            // Returns a hash string for the connection overrides.
            return GetInfoDataRequest<String>(WebMethods.GetConnectionOverridesHash);
        }

        public InfoDataEntity<UserEntity> GetCurrentUser(RDMOLoginParameters parameters) {
            // Clones the parameters, so clearing Password during preparation leaves the caller's
            // object unchanged. A null argument throws here.
            var param = (RDMOLoginParameters)parameters.Clone();

            // Only the prepared copy is sent. The returned key is not stored in SessionKey, so
            // this call leaves the session as it was.
            byte[] sessionKey = PreparesSessionKeyAndPassword(param);

            var dic = new JObject { { "Parameters", JObject.FromObject(param) } };

            return GetInfoDataFromBodyRequest<JObject, UserEntity>(WebMethods.GetCurrentUser, dic);
        }

        public InfoMultipleDataEntity<DuoDevice> GetDuoDevices(string username) {
            // The user name is formatted into the route; GetDuoDevicesFromBody sends it in the
            // body instead.
            return GetInfoMultipleDataRequest<DuoDevice>(String.Format(WebMethods.DuoDevices, username));
        }

        public InfoMultipleDataEntity<DuoDevice> GetDuoDevicesFromBody(string username) {
            // The user name is sent as the request body instead of in the route.
            return GetInfoMultipleFromBodyDataRequest<string, DuoDevice>(WebMethods.DuoDevicesBody, username);
        }

        public InfoDataEntity<DuoSettingsEntity> GetDuoSettings(bool supportsEncryption) {
            InfoDataEntity<DuoSettingsEntity> info;
            // The encrypted route returns session-encrypted fields, which are decrypted in place
            // when Data is present; the plain route returns them as they are.
            if (supportsEncryption) {
                info = GetInfoDataRequest<DuoSettingsEntity>(WebMethods.DuoSettingsEncrypted);
                if (info.Data != null)
                    EncryptDuoSettings(info.Data);
            }
            else {
                info = GetInfoDataRequest<DuoSettingsEntity>(WebMethods.DuoSettings);
            }

            return info;
        }

        public InfoDataEntity<TwoFactorInfo> GetEncrypted2FAInfo(Guid userID) {
            // The two-factor info arrives as session-encrypted serialized bytes.
            InfoDataEntity<byte[]> info = GetInfoDataRequest<byte []>(String.Format(WebMethods.TwoFactorUsers, userID));

            // Any non-OK result is passed on with its status; Data is not touched.
            if (info.Result != SaveResult.OK) {
                return new InfoDataEntity<TwoFactorInfo>(info);
            }

            var twoFactorInfo =
                SerializationManager.LoadObjectFromBytes(SessionDecrypt(info.Data), typeof (TwoFactorInfo)) as TwoFactorInfo;
            if (twoFactorInfo == null) {
                // A null or wrongly typed object becomes a plain Error result.
                return new InfoDataEntity<TwoFactorInfo>(SaveResult.Error);
            }

            return new InfoDataEntity<TwoFactorInfo>(twoFactorInfo);
        }

        public InfoDataEntity<bool> GetForcePublicIPValidation() {
            // Returns the server's boolean setting in Data.
            return GetInfoDataRequest<bool>(WebMethods.GetForcePublicIPValidation);
        }

        public InfoMultipleDataEntity<GroupInfoHistoryEntity> GetGroupInfoHistories(Guid groupInfoID) {
            // Lists the history entries of one group; GetGroupInfoHistoryData fetches the content
            // of one entry.
            return GetInfoMultipleDataRequest<GroupInfoHistoryEntity>(String.Format(WebMethods.GroupInfoHistories, groupInfoID));
        }

        public InfoDataEntity<String> GetGroupInfoHistoryData(int historyID) {
            // Returns the stored content of one group history entry as a string.
            return GetInfoDataRequest<String>(String.Format(WebMethods.GroupInfoHistoryData, historyID));
        }

        public InfoMultipleDataEntity<GroupInfoEntity> GetGroupInfos() {
            // With no argument this lists all groups; the overload below lists those of one user.
            return GetInfoMultipleDataRequest<GroupInfoEntity>(WebMethods.GroupInfo);
        }

        public InfoMultipleDataEntity<GroupInfoEntity> GetGroupInfos(Guid userInfoId) {
            // Returns full group entities, while GetUserGroupInfos returns only their Guids.
            return GetInfoMultipleDataRequest<GroupInfoEntity>(String.Format(WebMethods.GetUserGroupInfos3, userInfoId));
        }

        public InfoMultipleDataEntity<RepositoryEntity> GetRepositories() {
            return GetInfoMultipleDataRequest<RepositoryEntity>(WebMethods.Repository);
        }

        public InfoDataEntity<RepositoryEntity> GetRepository(Guid repositoryID) {
            // Returns one repository entity for the ID formatted into the route.
            return GetInfoDataRequest<RepositoryEntity>(String.Format(WebMethods.GetRepository, repositoryID));
        }

        public InfoMultipleDataEntity<RoleInfoEntity> GetRoleInfos() {
            return GetInfoMultipleDataRequest<RoleInfoEntity>(WebMethods.RoleInfoGetAll);
        }

        public InfoMultipleDataEntity<RoleEntity> GetRoles() {
            return GetInfoMultipleDataRequest<RoleEntity>(WebMethods.Role);
        }

        public InfoMultipleDataEntity<SubscriptionEntity> GetSubscriptions(Guid userId) {
            // The user ID in the route selects whose subscriptions are listed.
            return GetInfoMultipleDataRequest<SubscriptionEntity>(String.Format(WebMethods.GetSubscriptions1, userId));
        }

        public InfoDataEntity<Int32> GetTwoFactorEmailInterval() {
            // Data holds the interval as a 32-bit integer.
            return GetInfoDataRequest<Int32>(WebMethods.GetTwoFactorEmailInterval);
        }

        public InfoMultipleDataEntity<TwoFactorAuthenticationType> GetTwoFactorSupportedType() {
            return GetInfoMultipleDataRequest<TwoFactorAuthenticationType>(WebMethods.GetTwoFactorSupportedType);
        }

        public InfoDataEntity<UserEntity> GetUser(Guid userId) {
            // Returns one user entity for the ID formatted into the route.
            return GetInfoDataRequest<UserEntity>(String.Format(WebMethods.GetUser2, userId));
        }

        public InfoMultipleDataEntity<Guid> GetUserGroupInfos(Guid userInfoId) {
            // Returns only group Guids for the user, unlike GetGroupInfos(Guid).
            return GetInfoMultipleDataRequest<Guid>(String.Format(WebMethods.GetUserGroupInfos2, userInfoId));
        }

        public InfoMultipleDataEntity<UserInfoHistoryEntity> GetUserInfoHistories(Guid userInfoID) {
            // Lists the history entries of one user info record.
            return GetInfoMultipleDataRequest<UserInfoHistoryEntity>(String.Format(WebMethods.UserInfoHistory1, userInfoID));
        }

        public InfoDataEntity<String> GetUserInfoHistoryData(int historyID) {
            // Returns the stored content of one user info history entry as a string.
            return GetInfoDataRequest<String>(String.Format(WebMethods.GetUserInfoHistoryData, historyID));
        }

        public InfoMultipleDataEntity<UserInfoEntity> GetUserInfos() {
            return GetInfoMultipleDataRequest<UserInfoEntity>(WebMethods.UserInfo);
        }

        public InfoMultipleDataEntity<UserEntity> GetUsers() {
            return GetInfoMultipleDataRequest<UserEntity>(WebMethods.User);
        }

        public InfoDataEntity<UserRoamingSettingModel> GetUserRoamingSettings(UserRoamingSettingType settingType, string cacheId) {

            // The enum is sent as its member name via ToString, not as its numeric value.
            var dic = new JObject {
                {"SettingType", settingType.ToString()},
                {"CacheID", cacheId},
            };
            return GetInfoDataFromBodyRequest<JObject, UserRoamingSettingModel>(WebMethods.UserRoamingSettingGet, dic);
        }

        public InfoMultipleDataEntity<String> GetUsersLocked() {
            return GetInfoMultipleDataRequest<String>(WebMethods.GetUsersLocked);
        }

        public InfoMultipleDataEntity<Guid> GetUsersWithSubscription() {
            return GetInfoMultipleDataRequest<Guid>(WebMethods.GetUsersWithSubscription);
        }

        public InfoDataEntity<bool> IsRepositoryEmpty(Guid repositoryID) {
            // Data tells whether the repository holds any data.
            return GetInfoDataRequest<bool>(String.Format(WebMethods.IsReposizoryEmpty, repositoryID));
        }

        public InfoDataEntity<bool> SafeNetValidation(string accountName, string passCode) {
            // Sends both values in a JSON body; Data holds the server's verdict.
            JObject pra = new JObject {
                {"AccountName", accountName},
                {"Passcode", passCode}
            };

            return GetInfoDataFromBodyRequest<JObject, bool>(WebMethods.SafeNetValidation, pra);
        }

        public BaseResultEntity SaveGroupInfo(String oldName, GroupInfoEntity groupInfo) {

            // Sends the previous group name next to the full serialized entity.
            JObject pra = new JObject {
                {"OldGroupInfoName", oldName},
                {"CurrentGroupInfo", JObject.FromObject(groupInfo)}
            };

            return PutRequest(WebMethods.GroupInfoSave, pra);
        }

        public BaseResultEntity SaveRepository(RepositoryEntity repository) {
            return PutRequest(WebMethods.Repository, repository);
        }

        public BaseResultEntity SaveRole(RoleEntity role, SaveRoleElement saveElement) {

            // A single role is wrapped in a one-element array together with the element being
            // saved.
            RoleSaveModel pra = new RoleSaveModel {
                Roles = new[] { role },
                SavedElement = saveElement
            };

            return PutRequest(WebMethods.RoleSave, pra);
        }

        public InfoMultipleDataEntity<SaveInfoItem> SaveSubscriptions(SubscriptionEntity[] subscriptions) {

            // The array is serialized under Subscriptions; a per-item result list comes back in
            // Data.
            JObject pra = new JObject {
                {"Subscriptions", JArray.FromObject(subscriptions)},
            };

            return PutInfoMultipleFromBodyDataRequest<JObject, SaveInfoItem>(WebMethods.SubscriptionPut, pra);
        }

        public BaseResultEntity SaveTwoFactorInfo(TwoFactorInfo twoFactorInfo) {
            // Passes a null ID, so the body carries only the encrypted info.
            return SaveTwoFactorInfo(null, twoFactorInfo);
        }

        public BaseResultEntity SaveTwoFactorInfo(string userSecurityEntityID, TwoFactorInfo twoFactorInfo) {
            JObject pra;
            byte[] twoFactorInfoData = SerializationManager.SaveObjectToBytes(twoFactorInfo);
            // The info is serialized and then encrypted under the session key; the JSON serializer
            // writes the bytes as a Base64 string.
            byte[] encryptedTwoFactorInfoData = SessionEncrypt(twoFactorInfoData);

            // A null or whitespace ID leaves UserSecurityEntityID out of the body.
            if (String.IsNullOrWhiteSpace(userSecurityEntityID)) {
                pra = new JObject {
                    {"EncryptedTwoFactorInfo", encryptedTwoFactorInfoData}
                };
            }
            else {
                pra = new JObject {
                    {"UserSecurityEntityID", userSecurityEntityID},
                    {"EncryptedTwoFactorInfo", encryptedTwoFactorInfoData}
                };
            }

            return PutRequest(WebMethods.TwoFactorInfoSave, pra);
        }

        public BaseResultEntity SaveUser(UserEntity user, SaveUserElement saveElement) {

            // EncryptUser rewrites the caller's password in place before the entity is sent.
            EncryptUser(user);

            // The user is wrapped in a one-element array, in the same way SaveRole wraps a role.
            UserSaveModel pra = new UserSaveModel {
                UserEntity = new[] { user },
                SavedElement = saveElement
            };
            return PutRequest(WebMethods.User, pra);
        }

        public BaseResultEntity SaveUserRoamingSetting(UserRoamingSettingModel roamingSetting) {
            // Sends the roaming setting model as the PUT body.
            return PutRequest(WebMethods.UserRoamingSettingPut, roamingSetting);
        }

        public BaseResultEntity SaveUserSettings(string xml) {
            // Sends the XML text as the body as given.
            return PutRequest(WebMethods.SaveUserSettings, xml);
        }

        public BaseResultEntity SendValidationCodeEmail() {
            // With null as the only argument, the call binds to the private
            // ValidationCodeParameters overload, so the request is posted with a null body.
            return SendValidationCodeEmail(null);
        }

        public BaseResultEntity SendValidationCodeEmail(string receipient, string secretKey) {
            // Guid.Empty stands for no explicit user in the parameters.
            return SendValidationCodeEmail(Guid.Empty, receipient, secretKey);
        }

        public BaseResultEntity SendValidationCodeEmail(Guid userID, string receipient, string secretKey) {
            // Only the secret key is encrypted under the session key; the recipient travels as
            // given.
            var pra = new ValidationCodeParameters {
                Receipient = receipient,
                SecretKey = SessionEncrypt(secretKey),
                UserID = userID,
            };

            return SendValidationCodeEmail(pra);
        }

        public InfoDataEntity<Message> SendValidationCodeSms() {
            // Like the email variant, this binds to the private overload and posts a null body.
            return SendValidationCodeSms(null);
        }

        public InfoDataEntity<Message> SendValidationCodeSms(string receipient, string secretKey) {
            // Calls the three-argument overload with Guid.Empty as the user ID.
            return SendValidationCodeSms(Guid.Empty, receipient, secretKey);
        }

        public InfoDataEntity<Message> SendValidationCodeSms(Guid userID, string receipient, string secretKey) {
            // Same parameter shape as the email variant, with the secret key session-encrypted.
            var pra = new ValidationCodeParameters {
                Receipient = receipient,
                SecretKey = SessionEncrypt(secretKey),
                UserID = userID,
            };

            return SendValidationCodeSms(pra);
        }

        public BaseResultEntity SetResetTwoFactor(string userID, bool resetTwoFactor) {
            // The user ID string and the flag are posted together in one JSON body.
            JObject pra = new JObject {
                {"UserId", userID},
                {"ResetTwoFactor", resetTwoFactor},
            };

            return PostRequest(WebMethods.SecurityResetTwoFactor, pra);
        }

        public InfoMultipleDataEntity<ServerUserType> SupportedServerUserTypes() {
            // Lists the server user types that the server reports as supported.
            return GetInfoMultipleDataRequest<ServerUserType>(WebMethods.AuthenticationSupportedServerUserType);
        }

        public BaseResultEntity UnlockUsers(String[] users) {

            // The names are sent as a JSON array under UserNames.
            JObject pra = new JObject {
                {"UserNames", JArray.FromObject(users)}
            };

            return PutRequest(WebMethods.UnlockUsers, pra);
        }

        public BaseResultEntity UpdateUserName(UserEntity user) {
            // Sends the whole user entity without changing its password.
            return PutRequest(WebMethods.UpdateUserName, user);
        }

        private void EncryptUser(UserEntity user) {
            // Replaces the password with its session-encrypted form, so calling this twice on one
            // entity encrypts it twice.
            user.UserAccount.Password = SessionEncrypt(user.UserAccount.Password);
        }

        private BaseResultEntity SendValidationCodeEmail(ValidationCodeParameters pra) {
            // Posts the parameters, or null, to the email route.
            return PostRequest(WebMethods.TwoFactorSendMail, pra);
        }

        private InfoDataEntity<Message> SendValidationCodeSms(ValidationCodeParameters pra) {
            // Unlike the email variant, this returns the SMS message result in Data.
            return GetInfoDataFromBodyRequest<ValidationCodeParameters, Message>(WebMethods.TwoFactorSendSms, pra);
        }

        public InfoMultipleDataEntity<TodoEntity> GetTodoData(RDMSTodoFilter todoFilter) {
            return GetInfoMultipleFromBodyDataRequest<RDMSTodoFilter, TodoEntity>(WebMethods.Todo, todoFilter);
        }

        public SaveInfoEntity SaveTodo(TodoEntity todo) {
            return PostRequest(WebMethods.TodoSave, todo);
        }

        public SaveInfoEntity SaveTodoUsers(TodoUsersEntity todoUsers) {
            return PostRequest(WebMethods.TodoUsers, todoUsers);
        }

        public InfoDataEntity<PasswordQualityEstimator> GetPasswordStrength(string password) {
            // The password is session-encrypted before it is posted, and the estimate comes back
            // in Data.
            string encryptedPassword = SessionEncrypt(password);
            return PostRequest<string, InfoDataEntity<PasswordQualityEstimator>>(WebMethods.EstimatePasswordStrength, encryptedPassword);
        }

        /// <summary>
        /// HttpBrowserLinker
        /// </summary>
        public InfoMultipleDataEntity<HttpBrowserLinkerResponseEntry> GetConnectionForBrowserExtension(string url) {
            
            // The URL is sent only in encrypted form, under the key Uri.
            var param = new JObject {
                { "Uri", SessionEncrypt(url) }
            };
            
            InfoDataEntity<string> info = PostRequest<JObject, InfoDataEntity<string>>(WebMethods.DataHostBrowserLinker, param);

            List<HttpBrowserLinkerResponseEntry> response = null;


            // The reply is parsed only when the result is OK and Data is not empty; otherwise the
            // returned Data is null.
            if (info.Result == SaveResult.OK) {
                if (!String.IsNullOrEmpty(info.Data)) {
                    // The reply is a session-encrypted JSON list that uses camelCase property
                    // names, hence the resolver.
                    var decodedUrl = SessionDecrypt(info.Data);
                    JsonSerializerSettings jsonSettings = new JsonSerializerSettings() { ContractResolver = new CamelCasePropertyNamesContractResolver() };
                    response = JsonConvert.DeserializeObject<List<HttpBrowserLinkerResponseEntry>>(decodedUrl, jsonSettings);
                }
            }

            // Copies the status fields one by one, because the reply's single-data type differs
            // from the list type returned.
            InfoMultipleDataEntity<HttpBrowserLinkerResponseEntry> ret = new InfoMultipleDataEntity<HttpBrowserLinkerResponseEntry>();
            ret.DetailedErrorID = info.DetailedErrorID;
            ret.ErrorMessage = info.ErrorMessage;
            ret.Result = info.Result;
            ret.DetailedErrorMessage = info.DetailedErrorMessage;
            ret.Data = response == null ? null : response.ToArray();

            return ret;
            

        }

        public InfoDataEntity<WebCredentials> GetWebCredentials(string uuid) {

            // The UUID is formatted into the route unchanged.
            InfoDataEntity<String> info = GetInfoDataRequest<string>(String.Format(WebMethods.GetWebCredentials, uuid));

            if (info.Result == SaveResult.OK) {
                // On OK the whole payload is decrypted to JSON with camelCase names; any other
                // result is passed on as its status.
                var decryptedResult = SessionDecrypt(info.Data);

                JsonSerializerSettings jsonSettings = new JsonSerializerSettings() { ContractResolver = new CamelCasePropertyNamesContractResolver() };
                var creds = JsonConvert.DeserializeObject<WebCredentials>(decryptedResult, jsonSettings);

                // The password inside the credentials carries its own session encryption, so it is
                // decrypted a second time.
                creds.Password = SessionDecrypt(creds.Password);

                return new InfoDataEntity<WebCredentials>(creds, info);
            }
            else {
                return new InfoDataEntity<WebCredentials>(info);
            }


        }

        /// <summary>
        /// Callers set this to choose between the newer and the older data source settings routes.
        /// </summary>
        public bool SupportsNewDataSourceSettingsAPI {
            get { return m_supportsNewDataSourceSettingsAPI; }
            set { m_supportsNewDataSourceSettingsAPI = value; }
        }
        public DeleteInfoEntity DeleteDataSourceSettingHistory(int historyId) {
            // On the new API, a history entry is deleted through the DataSourceSetting route
            // formatted with its ID.
            if (SupportsNewDataSourceSettingsAPI) {
                return DeleteRequest(String.Format(WebMethods.DataSourceSetting, historyId));
            }
            return DeleteRequest(String.Format(WebMethods.DataSourceSettingHistory, historyId));
        }

        public InfoDataEntity<DataSourceSettingsEntity> GetData(DataOptionsEntity options) {
            // Both branches send the options in the body; only the route differs.
            if (SupportsNewDataSourceSettingsAPI) {
                return GetInfoDataFromBodyRequest<DataOptionsEntity, DataSourceSettingsEntity>(WebMethods.DataSourceSettings, options);
            }
            else {
                return GetInfoDataFromBodyRequest<DataOptionsEntity, DataSourceSettingsEntity>(WebMethods.DataSourceSettingConfiguration, options);
            }
        }

        public InfoMultipleDataEntity<DataSourceSettingHistoryEntity> GetDataSourceSettingHistories() {
            // Chooses the history list route by the API flag.
            if (SupportsNewDataSourceSettingsAPI) {
                return GetInfoMultipleDataRequest<DataSourceSettingHistoryEntity>(WebMethods.DataSourceSettingHistories);
            }
            else {
                return GetInfoMultipleDataRequest<DataSourceSettingHistoryEntity>(WebMethods.DataSourceSettingsGetManyHistory);
            }
        }

        public InfoDataEntity<string> GetDataSourceSettingHistoryData(int historyId) {
            // On the new API this uses the same DataSourceSetting route as the delete above, but
            // with a GET.
            if (SupportsNewDataSourceSettingsAPI) {
                return GetInfoDataRequest<string>(String.Format(WebMethods.DataSourceSetting, historyId));
            }
            return GetInfoDataRequest<string>(String.Format(WebMethods.DataSourceSettingsHistoryDataGet, historyId));
        }

        public SaveInfoEntity SaveDataSourceSettings(DataSourceSettingsEntity dataSourceSettings) {
            // Both branches send the same entity as the PUT body to the route the flag selects.
            if (SupportsNewDataSourceSettingsAPI) {
                return PutRequest(WebMethods.DataSourceSettings, dataSourceSettings);
            }
            else {
                return PutRequest(WebMethods.DataSourceSettingPut, dataSourceSettings);
            }
        }
    }
}
