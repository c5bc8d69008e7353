/*
 * Keeps one SFTP client session for a remote data-source file. It connects, then lists the remote
 * directory and downloads the file only when the file's modified time differs from the cached one.
 * It can also check whether a refresh is needed and upload new content. Connect blocks on an
 * AutoResetEvent that the Connected or Disconnected callbacks set, so password, passphrase and
 * fingerprint prompts raised while connecting finish before Connect returns. Each transfer returns
 * an id that _GetResult polls, and the transfer is aborted when no completed result arrives.
 * FileModifiedDate acts as the cache key: it is cleared on disconnect, on a failed download, on an
 * exception and after every upload, which forces the next GetConnections to download again.
 */
using System;
using System.Linq;
using System.Threading;
using IxdaZo;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.IxdaZo.ClientBuilders;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using IxdaZo.Classes;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SFTPDataSourceSession
    {
        /// <summary>
        /// Total polling budget in milliseconds for _GetResult. With 200 ms steps this allows at
        /// most 100 sleeps before giving up.
        /// </summary>
        private const int WAIT_TIMEOUT = 20000; //20 seconds;
        private const int LOOP_WAIT_TIMEOUT = 200;
        /// <summary>
        /// Created in the constructor, where the event handlers are attached. Connect hands this
        /// instance to the builder and stores whatever the builder returns.
        /// </summary>
        private IIxdaZoClient _sftpConnection;
        /// <summary>
        /// Read from the client when Connected fires. It is used as the remote directory when
        /// FilePath has no directory part.
        /// </summary>
        private string _sftpHomePath;
        /// <summary>
        /// Filled from FilePath on the first read of FileName that finds it null or empty.
        /// </summary>
        private string _fileName;
        private FtpConnection _ftpConnection;
        /// <summary>
        /// Written only by the Connected and Disconnected callbacks. Connect reads it after it is
        /// woken.
        /// </summary>
        private bool _isConnected;
        private byte[] _downloadedItem;
        /// <summary>
        /// Last-modified time of the copy held in DownloadedItem. Null means the next
        /// GetConnections must download the file again.
        /// </summary>
        private DateTime? _fileModifiedDate;
        private string _localPath;
        private bool _passwordPromptCanceled;
        /// <summary>
        /// Connect resets it before connecting and waits on it. The Connected and Disconnected
        /// callbacks set it, which releases that wait.
        /// </summary>
        private readonly AutoResetEvent _waitHandle = new AutoResetEvent(false);

        public SFTPDataSourceSession()
        {
            _sftpConnection = new SftpClient();
            _sftpConnection.Connected += SFTPConnection_Connected;
            _sftpConnection.Disconnected += SFTPConnection_Disconnected;
            _sftpConnection.SshServerAuthentication += SFTPConnection_SshServerAuthentication;
            _sftpConnection.NeedKeyPassword += SFTPConnection_NeedKeyPassword;
            _sftpConnection.NeedProxyPassword += SFTPConnection_NeedPassword_Proxy;
            _sftpConnection.NeedPassword += SFTPConnection_NeedPassword;
        }

        public byte[] DownloadedItem
        {
            get { return _downloadedItem; }
            set { _downloadedItem = value; }
        }

        public DateTime? FileModifiedDate
        {
            get { return _fileModifiedDate; }
            private set { _fileModifiedDate = value; }
        }

        public string FileName
        {
            get
            {
                // The file name is derived once from FilePath. For example, "/shared/db.xml" gives
                // "db.xml".
                if (string.IsNullOrEmpty(_fileName))
                {
                    _fileName = System.IO.Path.GetFileName(FilePath);
                }
                return _fileName;
            }
        }

        public string FilePath
        {
            get { return _localPath; }
            set { _localPath = value; }
        }

        public bool PasswordPromptCanceled
        {
            get { return _passwordPromptCanceled; }
            private set { _passwordPromptCanceled = value; }
        }

        private string _GetRemoteDirectory
        {
            get
            {
                // A bare name such as "db.xml" has an empty directory part, so the SFTP home
                // directory is used instead. "/shared/db.xml" gives "/shared".
                var path = System.IO.Path.GetDirectoryName(FilePath);
                if (string.IsNullOrEmpty(path)) 
                {
                    return FileUtils.IncludeTraillingSlash(_sftpHomePath);
                }
                return FileUtils.IncludeTraillingSlash(path);
            }
        }

        private string _GetFullRemoteFilePath
        {
            get
            {
                // Target path for the download, the upload and the single-file listing in
                // NeedsRefresh.
                return System.IO.Path.Combine(_GetRemoteDirectory, FileName);
            }
        }

        public CompletionCode Connect(FtpConnection ftpCon)
        {
            // Reset on every attempt so callers see only a cancel that happened during this call.
            PasswordPromptCanceled = false;
            if (_isConnected)
            {
                // When already connected, only internet availability is checked; no reconnect is
                // attempted.
                if (!PingManager.HasActiveInternetConnection)
                {
                    return CompletionCode.SSH_FAIL_CONNECTION;
                }
                return CompletionCode.SUCCESS;
            }

            _ftpConnection = ftpCon;
            var builder = new SftpClientBuilder(ftpCon);
            _sftpConnection = builder.ProtocolConnection((SftpClient)_sftpConnection);
            // Cleared before connecting so a signal left over from an earlier disconnect cannot
            // release WaitOne early.
            _waitHandle.Reset();
            var result = _sftpConnection.Connect();
            // Any other code returns at once without waiting. Both of these codes go on to wait,
            // and the real outcome is then decided from _isConnected as set by the callbacks.
            if (result != CompletionCode.SUCCESS && result != CompletionCode.SSH_FAIL_LOST_CONNETION)
            {
                return result;
            }

            //We have to wait for the callback to be completed to continue (ie: For the Password prompt)
            _waitHandle.WaitOne();

            // Disconnected fired instead of Connected, for example after a canceled prompt. The
            // result is a network failure when no network is available, otherwise the client's own
            // disconnection reason.
            if (!_isConnected)
            {

                if (!PingManager.IsNetworkAvailable)
                {
                    return CompletionCode.SSH_FAIL_CONNECTION;
                }
                else
                {
                    return _sftpConnection.DisconnectionReason;
                }
            }

            return CompletionCode.SUCCESS;
        }

        // The connection, and the native threads that serve it, end when the application shuts down.
        private bool Close()
        {
            // Subscribed to ShutdownRequested on connect and unsubscribed on disconnect. It always
            // reports true.
            _sftpConnection.Disconnect();
            return true;
        }

        public bool GetConnections()
        {
            try
            {
                // Lists the whole directory so a missing file can be told apart from a failure.
                // Passing true makes a failed result throw instead of returning false.
                var transferId = _sftpConnection.List(_GetRemoteDirectory);
                var result = _GetResult(transferId);

                if (!_CheckResultSucceed(result, true))
                {
                    return false;
                }

                foreach (var item in result.GetList())
                {
                    if (item.Name == FileName)
                    {
                        // Downloads only when there is no cached date or the date differs.
                        // Otherwise DownloadedItem is kept as it is and true is returned.
                        if (FileModifiedDate == null || FileModifiedDate != item.LastModified)
                        {
                            // The buffer is sized from the size reported by the listing.
                            var data = new byte[item.Size];
                            var downloadTransferId = ((SftpClient)_sftpConnection).Download(_GetFullRemoteFilePath, data);
                            result = _GetResult(downloadTransferId);
                            if (result == null || result.Result != CompletionCode.SUCCESS)
                            {
                                // Clearing the date forces the next call to retry the download.
                                FileModifiedDate = null;
                                return false;
                            }
                            DownloadedItem = data;
                            FileModifiedDate = item.LastModified;
                        }

                        return true;
                    }
                }
                // No entry in the listing matched FileName, so DownloadedItem becomes empty and
                // the method still returns true.
                DownloadedItem = new byte[0];
            }
            catch (Exception exception)
            {
                // Covers exceptions thrown by _CheckResultSucceed as well. The date is cleared and
                // the exception is logged, then rethrown to the caller.
                FileModifiedDate = null;
                LogService.LogSilentError(exception);
                throw;
            }

            return true;
        }

        public bool NeedsRefresh()
        {
            try
            {
                // Without internet the method reports that a refresh is needed without contacting
                // the server.
                if (!PingManager.HasActiveInternetConnection)
                {
                    return true;
                }

                var transferId = _sftpConnection.List(_GetFullRemoteFilePath);
                var result = _GetResult(transferId);

                if (!_CheckResultSucceed(result))
                {
                    return true;
                }
                var resultList = result.GetList();
                // A successful but empty listing reports that no refresh is needed.
                if (!resultList.Any())
                {
                    return false;
                }
                var fileInfo = resultList[0];

                // For example, a null cached date, or a cached date that differs from the
                // server's, gives true.
                return !FileModifiedDate.HasValue || FileModifiedDate.Value != fileInfo.LastModified;
            }
            catch (Exception ex)
            {
                // Any exception is logged at debug level and treated as needing a refresh rather
                // than being rethrown.
                LogService.LogDebug("SFTPDatabaseSources_NeedsRefresh : " + ex);
                return true;
            }
        }

        public bool SaveConnection(byte[] byteArray)
        {
            try
            {
                // Uploads the whole array to the same path GetConnections downloads from.
                var transferId = ((SftpClient)_sftpConnection).Upload(byteArray, _GetFullRemoteFilePath);
                var result = _GetResult(transferId);
                return _CheckResultSucceed(result);
            }
            catch (Exception exception)
            {
                LogService.LogSilentError(exception);
                return false;
            }
            finally
            {
                // Runs on success and on failure alike, so the next GetConnections downloads the
                // file again even after this session's own upload.
                FileModifiedDate = null;
            }
        }

        private SecretString _GetSecretStringForPromptDialog(string title, string message)
        {
            SecretString str;
            // On cancel, the flag is set and the client disconnected, which fires Disconnected and
            // releases Connect. An empty secret is then returned to the client.
            if (UIService.ShowSecureValuePromptDialog(title, message, out str, true) == global::Android.App.Result.Canceled)
            {
                PasswordPromptCanceled = true;

                _sftpConnection.Disconnect();
                return SecretStringUtils.FromString(string.Empty);
            }
            return str;
        }

        private IIxdaZoResult _GetResult(IntPtr transferId, int timeout = WAIT_TIMEOUT)
        {
            // Non-null seed so the loop condition can be tested before the first peek.
            ITransferProgress t = new FtpClient.TransferProgress();
            var timePassed = 0;
            // Stops when a peek returns null, the transfer reports Completed, or the timeout is
            // reached. With the defaults, 20000 / 200 gives at most 100 peeks.
            while (t != null && (!t.Completed && timePassed < timeout))
            {
                Thread.Sleep(LOOP_WAIT_TIMEOUT);
                t = _sftpConnection.PeekTransferProgress(transferId);
                timePassed += LOOP_WAIT_TIMEOUT;
            }

            // A null result, for example after a timeout, aborts the transfer. Callers treat the
            // null as a failure.
            var result = _sftpConnection.GetCompletedTransfer(transferId);
            if (result == null)
            {
                _sftpConnection.Abort(transferId);
            }

            return result;
        }

        #region Event Handlers

        private void SFTPConnection_Connected(object nullObject, EventArgs arg2)
        {
            // The flag and the home path are set before Set so Connect reads them only after it is
            // woken.
            _isConnected = true;
            Services.Application.ShutdownRequested += Close;
            _sftpHomePath = _sftpConnection.HomeDir;
            _waitHandle.Set();
        }

        private void SFTPConnection_Disconnected(object nullObject, EventArgs arg2 = null)
        {
            // Unsubscribes Close, clears the cache date and wakes any waiting Connect.
            Services.Application.ShutdownRequested -= Close;
            _isConnected = false;
            FileModifiedDate = null;
            _waitHandle.Set();
        }

        private SecretString SFTPConnection_NeedKeyPassword(object nullObject)
        {
            return _GetSecretStringForPromptDialog(UIResources.gbSshPassphrase, MsgResources.PleaseEnterThePassphrase);
        }

        private SecretString SFTPConnection_NeedPassword(object nullObject)
        {
            return _GetSecretStringForPromptDialog(UIResources.gbPassword, MsgResources.PleaseEnterThePassword);
        }

        private SecretString SFTPConnection_NeedPassword_Proxy(object nullObject)
        {
            string promptDialogTitle;
            string promptDialogMessage;

            // _ftpConnection is assigned in Connect before the client connects, so it is available
            // when this prompt fires.
            if (_ftpConnection.UseFtpOverSsh)
            {
                promptDialogTitle = UIResources.gbFtpOverSsh;
                promptDialogMessage =
                    string.Format(MsgResources.PleaseEnterTheXPassword, UIResources.gbFtpOverSsh);
            }
            else
            {
                promptDialogTitle = UIResources.FrmLoginProxyPassword_WizardTitle;
                promptDialogMessage = MsgResources.PleaseEnterTheProxyPassword;
            }
            return _GetSecretStringForPromptDialog(promptDialogTitle, promptDialogMessage);
        }

        private SshServerAuthenticationResponse SFTPConnection_SshServerAuthentication(object nullObject, SshServerAuthenticationCode code,
            string fingerprint)
        {
            // The buttons are passed in the order Cancel, No, Yes.
            var dialogResult =
                UIService.ShowGenericModalMessageDialog(UIResources.gbNewFingerprint,
                    string.Format(MsgResources.SSHCheckFingerPrintWarning, (_sftpConnection as SftpClient).Host,
                        fingerprint), DialogType.YesNoCancel,
                    new[] { UIResources.butCancel, UIResources.butNo, UIResources.butYes });

            // Canceled and FirstUser both abort the connection. Every other result accepts the
            // fingerprint with the one-time response.
            switch (dialogResult)
            {
                case global::Android.App.Result.Canceled:
                    return SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ABORT;
                case global::Android.App.Result.FirstUser:
                    return SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ABORT;
                default:
                    return SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ONE_TIME;
            }
        }
        #endregion

        private bool _CheckResultSucceed(IIxdaZoResult result, bool showErrorMessage = false)
        {
            // Success returns true. On failure without showErrorMessage, false is returned.
            if (result == null || result.Result != CompletionCode.SUCCESS)
            {
                // A lost connection with showErrorMessage throws a NetworkErrorException carrying
                // the client's disconnection reason.
                if (!_isConnected)
                {
                    if (showErrorMessage)
                    {
                        throw new global::Android.Accounts.NetworkErrorException(MsgResources.UnableToLoadTheData +
                                                                        Environment.NewLine + Environment.NewLine +
                                                                        _sftpConnection.DisconnectionReason);
                    }
                }

                if (showErrorMessage)
                {
                    // While still connected, the error text is the completion code, or FAIL when
                    // there is no result. A hint about the path is added for
                    // FAIL_PATH_DOES_NOT_EXIST.
                    var error = string.Empty;
                    if (result == null)
                    {
                        error += CompletionCode.FAIL;
                    }
                    else
                    {
                        error += result.Result;
                        if (result.Result == CompletionCode.FAIL_PATH_DOES_NOT_EXIST)
                        {
                            error += Environment.NewLine +
                                     MsgResources.ErrorTryingToDownloadTheFilePleaseMakeSureThePathExistsAndIsCorrect;
                        }
                    }
                    throw new Exception(MsgResources.UnableToLoadTheData + Environment.NewLine +
                                                                        Environment.NewLine + error);
                }

                return false;
            }


            return true;
        }
    }

}
