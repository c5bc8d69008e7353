/*
 * Keeps one remote file in step with an FTP server through a single protocol client: Connect opens
 * the session, GetConnections lists the file's directory and downloads the file, NeedsRefresh
 * compares the server timestamp, and SaveConnection uploads new bytes. Every transfer returns a
 * task id that WaitForResult polls until it completes or times out, and IsResultSuccess turns the
 * outcome into a bool or an exception. Client events feed shared state: HandleConnected and
 * HandleDisconnected flip _isConnectionAlive, store the home directory and release the wait in
 * Connect. FileModifiedDate caches the last downloaded timestamp and is cleared whenever the
 * cached copy can no longer be trusted.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Accounts;
using IxdaZo;
using Daldevel.RemoteDesktopManager.IxdaZo.ClientBuilders;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using IxdaZo.Classes;
using Result = Android.App.Result;

namespace Daldevel.RemoteDesktopManager.Business.Data
{
    public class FtpDataSourceSession
    {
        #region ExecutionTimeout

        /// <summary>
        /// Transfer waits use 20000 ms, polled every 200 ms, so at most 100 checks per transfer.
        /// </summary>
        private const int ExecutionTimeout = 20 * 1000;
        private const int ExecutionCheckDelay = 200;

        #endregion ExecutionTimeout

        #region Fields

        /// <summary>
        /// Created once in the constructor with all handlers attached; Connect hands this same
        /// object to the builder, so it must stay an FtpClient for the casts below.
        /// </summary>
        private IIxdaZoClient _protocolClient;
        /// <summary>
        /// Reset before each connect attempt and set by HandleConnected or HandleDisconnected,
        /// which releases the WaitOne in Connect.
        /// </summary>
        private readonly AutoResetEvent ConnectionWitAutoResetEvent = new AutoResetEvent(false);
        private string _homeDir;
        private string _fileName;
        private FtpConnection _ftpConn;
        private bool _isConnectionAlive;

        #endregion

        #region Properties

        /// <summary>
        /// Holds the downloaded bytes, or an empty array when the listing has no entry with
        /// FileName.
        /// </summary>
        public byte[] DownloadedItem { get; set; }

        public DateTime? FileModifiedDate { get; private set; }

        public string FileName
        {
            get
            {
                // Computed from FilePath on the first read and then kept for as long as it is
                // non-empty.
                if (string.IsNullOrEmpty(_fileName))
                    _fileName = Path.GetFileName(FilePath);

                return _fileName;
            }
        }

        public string FilePath { get; set; }
        
        private string RealDir
        {
            get
            {
                var dir = Path.GetDirectoryName(FilePath);

                // A bare file name such as "data.rdm" has no directory part, so the home directory
                // reported at connect time is used instead; "/pub/data.rdm" gives "/pub" instead.
                if (string.IsNullOrEmpty(dir))
                    return FileUtils.IncludeTraillingSlash(_homeDir);

                return FileUtils.IncludeTraillingSlash(Path.GetDirectoryName(FilePath));
            }
        }

        private string RealFilePath => Path.Combine(RealDir, FileName);

        public bool PasswordPromptCanceled { get; private set; }

        #endregion



        #region Events
        public FtpDataSourceSession()
        {
            _protocolClient = new FtpClient();
            _protocolClient.Connected += HandleConnected;
            _protocolClient.Disconnected += HandleDisconnected;
            _protocolClient.SshServerAuthentication += HandleSshServerAuthentication;
            _protocolClient.NeedKeyPassword += HandleKeyPassword;
            _protocolClient.NeedProxyPassword += HandleProxyPassword;
            _protocolClient.NeedPassword += HandlePassword;
        }

        #endregion

        public CompletionCode Connect(FtpConnection ftpConn)
        {
            // Cleared on every call so the flag only reflects prompts raised during this attempt.
            PasswordPromptCanceled = false;

            // An already open session is reused; it counts as usable only while PingManager
            // reports an active internet connection.
            if (_isConnectionAlive)
            {
                if (!PingManager.HasActiveInternetConnection)
                    return CompletionCode.FAIL_NOT_CONNECTED;

                return CompletionCode.SUCCESS;
            }

            _ftpConn = ftpConn;
            var builder = new FtpNativeClientBuilder(ftpConn);
            _protocolClient = builder.ProtocolConnection((FtpClient)_protocolClient);

            // Cleared first so that a Set left over from an earlier disconnect cannot release the
            // wait below too early.
            ConnectionWitAutoResetEvent.Reset();
            var result = _protocolClient.Connect();
            switch (result)
            {
                case CompletionCode.SUCCESS:
                case CompletionCode.FAIL_NEED_PASSWORD:
                    // Blocks with no timeout until the client raises Connected or Disconnected,
                    // including while a password prompt is open.
                    ConnectionWitAutoResetEvent.WaitOne();
                    if (_isConnectionAlive)
                    {
                        return CompletionCode.SUCCESS;
                    }
                    else if (PingManager.IsNetworkAvailable)
                    {
                        // With the network up, the failure comes from the server or the login, so
                        // the client's own disconnection reason is returned.
                        return _protocolClient.DisconnectionReason;
                    }
                    else
                    {
                        return CompletionCode.FAIL_NOT_CONNECTED;
                    }
                default:
                    return result;
            }
        }

        public bool GetConnections()
        {
            try
            {
                // Lists the whole directory rather than the file itself, and passes throwIfError
                // so that a failed listing surfaces as an exception carrying its reason.
                var taskRes = _protocolClient.List(RealDir);
                var result = WaitForResult(taskRes, ExecutionTimeout);
                if (!IsResultSuccess(result, true))
                    return false;

                foreach (var item in result.GetList())
                {
                    if (item.Name == FileName)
                    {
                        // Don't re-download if the file is the same
                        if (FileModifiedDate == null || FileModifiedDate.Value != item.LastModified)
                        {
                            // The buffer is sized from the listing, so the download must deliver
                            // exactly item.Size bytes.
                            byte[] byteArray = new byte[item.Size];
                            taskRes = ((FtpClient)_protocolClient).Download(RealFilePath, byteArray);
                            result = WaitForResult(taskRes, ExecutionTimeout);
                            if (result is null || result.Result != CompletionCode.SUCCESS)
                            {
                                // Clearing the date makes the next call download again instead of
                                // trusting a copy that was not refreshed.
                                FileModifiedDate = null;
                                return false;
                            }

                            DownloadedItem = byteArray;

                            FileModifiedDate = item.LastModified;
                        }

                        return true;
                    }

                }

                DownloadedItem = new byte[0];
                return true;
            }
            catch (Exception e)
            {
                // The cached date is dropped before rethrowing so a later call does not skip the
                // download.
                FileModifiedDate = null;
                LogService.LogSilentError(e);
                throw;
            }
        }

        public bool NeedsRefresh()
        {
            try
            {
				// Offline or failed checks answer true, so the caller reloads rather than assuming
				// the copy is current.
				if (!PingManager.HasActiveInternetConnection)
					return true;
				
				var taskRes = _protocolClient.List(RealFilePath);
				var result = WaitForResult(taskRes, ExecutionTimeout);
                if (!IsResultSuccess(result))
                    return true;

				var list = result.GetList();

				// An empty listing of the file path means nothing on the server is newer, so no
				// refresh is reported.
				if (!list.Any())
                    return false;

				var firstItem = list[0];

                return !FileModifiedDate.HasValue || FileModifiedDate.Value != firstItem.LastModified;
            }
            catch (Exception e)
            {
                LogService.LogDebug("Failed to verify FTP file refresh requirement: " + e, DebugLevel.Error);
                return true;
            }
        }

        public bool SaveConnection(byte[] byteArray)
        {
            try
            {
                var taskRes = ((FtpClient)_protocolClient).Upload(byteArray, RealFilePath);
                var result = WaitForResult(taskRes, ExecutionTimeout);
                return IsResultSuccess(result);
            }
            catch (Exception e)
            {
                LogService.LogSilentError(e);
                return false;
            }
            finally
            {
                // Runs whether the upload succeeds or not, so the next check or load fetches the
                // file again.
                FileModifiedDate = null;
            }

        }

        #region Private Methods
        private SecretString PromptForStringPassword(string title, string message)
        {
            // Cancelling sets PasswordPromptCanceled and disconnects, which ends the wait in
            // Connect through HandleDisconnected; the caller still gets a SecretString built from
            // string.Empty.
            if (UIService.ShowSecureValuePromptDialog(title, message, out var secretString, true) == Result.Canceled)
            {
                PasswordPromptCanceled = true;
                _protocolClient.Disconnect();
                return SecretStringUtils.FromString(string.Empty);
            }

            return secretString;
        }

        /// <summary>
        /// Polls PeekTransferProgress every ExecutionCheckDelay ms until progress is null,
        /// completed, or timeoutMs is reached, then asks for the completed transfer. A null result
        /// means it did not finish in time, and the task is aborted so it does not keep running.
        /// </summary>
        private IIxdaZoResult WaitForResult(nint taskId, int timeoutMs = 5000)
        {
            ITransferProgress progress = new FtpClient.TransferProgress();

            var timeout = 0;
            while (progress != null && !progress.Completed && timeout < timeoutMs)
            {
                Thread.Sleep(ExecutionCheckDelay);
                progress = _protocolClient.PeekTransferProgress(taskId);
                timeout += ExecutionCheckDelay;
            }

            var result = _protocolClient.GetCompletedTransfer(taskId);
            if (result is null)
            {
                _protocolClient.Abort(taskId);
            }

            return result;
        }

        private void HandleConnected(object sender, EventArgs e)
        {
            _isConnectionAlive = true;
            // Subscribed only while connected so that application shutdown disconnects the client;
            // HandleDisconnected removes it again.
            Services.Application.ShutdownRequested += Close;

            // Read here so RealDir can fall back to it for file paths without a directory.
            _homeDir = _protocolClient.HomeDir;
            ConnectionWitAutoResetEvent.Set();
        }

        // The connection, and the native threads that serve it, end when the application shuts down.
        private bool Close()
        {
            _protocolClient.Disconnect();
            return true;
        }

        private void HandleDisconnected(object sender, EventArgs e)
        {
            Services.Application.ShutdownRequested -= Close;
            _isConnectionAlive = false;
            // A new session may point at a different file state, so the cached timestamp is
            // dropped.
            FileModifiedDate = null;
            
            ConnectionWitAutoResetEvent.Set();
        }

        private SecretString HandleKeyPassword(object sender)
        {
            return PromptForStringPassword(UIResources.gbSshPassphrase, MsgResources.PleaseEnterThePassphrase);
        }

        private SecretString HandlePassword(object sender)
        {
            return PromptForStringPassword(UIResources.gbPassword, MsgResources.PleaseEnterThePassword);
        }

        private SecretString HandleProxyPassword(object sender)
        {
            // The same prompt serves two cases: FTP over SSH asks for that password, otherwise for
            // the proxy password.
            var title = _ftpConn.UseFtpOverSsh
                ? UIResources.gbFtpOverSsh
                : UIResources.FrmLoginProxyPassword_WizardTitle;

            var message = _ftpConn.UseFtpOverSsh
                ? string.Format(MsgResources.PleaseEnterTheXPassword, UIResources.gbFtpOverSsh)
                : MsgResources.PleaseEnterTheProxyPassword;

            return PromptForStringPassword(title, message);
        }

        private SshServerAuthenticationResponse HandleSshServerAuthentication(object sender, SshServerAuthenticationCode authenticationCode, string fingerprint)
        {
            string message = String.Format(MsgResources.SSHCheckFingerPrintWarning, ((FtpClient)_protocolClient).ProxyHost, fingerprint);
            // A Canceled result aborts authentication, FirstUser denies the server, and any other
            // result accepts the fingerprint for this session only.
            switch (UIService.ShowGenericModalMessageDialog(UIResources.gbNewFingerprint, message, DialogType.YesNoCancel, new[] { UIResources.butCancel, UIResources.butNo, UIResources.butYes}))
            {
                case Result.Canceled: return SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ABORT;
                case Result.FirstUser: return SshServerAuthenticationResponse.SSH_DENY;
                default: return SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ONE_TIME;
            }
        }

        private bool IsResultSuccess(IIxdaZoResult result, bool throwIfError = false)
        {
            // if no result or error code
            if (result == null || result.Result != CompletionCode.SUCCESS)
            {
                // A dropped session is reported as a NetworkErrorException with the client's
                // disconnection reason, ahead of the generic error below.
                if (!_isConnectionAlive)
                {
                    if (throwIfError)
                    {
                        throw new NetworkErrorException(MsgResources.UnableToLoadTheData + Environment.NewLine + Environment.NewLine + _protocolClient.DisconnectionReason);
                    }
                }

                if (throwIfError)
                {
					var exceptionMessage = string.Empty;
					if (result is null)
					{
						// A null result comes from WaitForResult when the transfer never
						// completed, so it is reported as a timeout.
						exceptionMessage += CompletionCode.FAIL_TIMEOUT;
					}
					else
					{
						exceptionMessage += result.Result;
						if (result.Result == CompletionCode.FAIL_PATH_DOES_NOT_EXIST)
						{
							// A missing path gets an extra hint telling the user to check the
							// configured file path.
							exceptionMessage += Environment.NewLine + MsgResources.ErrorTryingToDownloadTheFilePleaseMakeSureThePathExistsAndIsCorrect;
						}
					}

					throw new Exception(MsgResources.UnableToLoadTheData + Environment.NewLine + Environment.NewLine + exceptionMessage);
                }
                
                // Without throwIfError every failure, including a dropped connection, is reported
                // only as false.
                return false;
            }
            
            return true;
        }
        #endregion
    }
}
