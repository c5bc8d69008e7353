/*
 * Keeps one connection to a WebDAV server and reads and writes one file on it. DirectoryName and
 * CompleteDirectories build CompletePath, which the download and upload use, so DirectoryName is
 * set first. Each client operation returns a transfer id that GetTransferCompleted polls until it
 * ends or a time budget runs out. FileModifiedDate holds the time stamp of the last download and
 * lets GetConnections and NeedsRefresh skip unchanged files; upload, disconnection and a failed
 * load clear it so the next load downloads again. The connected flag is set only by the client's
 * Connected and Disconnected events, and Connect waits on an AutoResetEvent for the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Accounts;
using IxdaZo;
using static IxdaZo.FtpClient;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class WebDavHelper
    {
        private const int c_MillisecondsBetweenPeekTry = 200;
        private readonly WebDavClient m_webDavClient;
        /// <summary>
        /// Relative directory part ending with "/", or empty when the value had no directory.
        /// </summary>
        private string m_completeDirectories;
        private string m_directoryName;

        /// <summary>
        /// Wait Event for the asynchronous connection
        /// </summary>
        private readonly AutoResetEvent m_connectionWaitHandle = new AutoResetEvent(false);
        /// <summary>
        /// Written only by the Connected and Disconnected handlers.
        /// </summary>
        private bool m_isConnected;
        private string m_completePath;
        private byte[] m_downloadedItem;
        /// <summary>
        /// Last-modified time of the file as last downloaded; null means unknown and makes the next
        /// comparison report a change.
        /// </summary>
        private DateTime? m_fileModifiedDate;

        private string m_filename;
        public WebDavHelper()
        {
            m_webDavClient = new WebDavClient();
            m_webDavClient.Connected += m_webDavClient_Connected;
            m_webDavClient.Disconnected += m_webDavClient_Disconnected;
        }

        public string CompleteDirectories
        {
            get => m_completeDirectories;
            // Splits on '/': the last segment becomes FileName and the rest is rejoined with
            // trailing slashes, so "a/b/file.xml" gives FileName "file.xml" and "a/b/", while
            // "file.xml" gives "". CompletePath is computed here from the current DirectoryName,
            // which must already be set.
            set
            {
                FileName = DirectoryPathToArray(value).Last();
                string val = DirectoryArrayToPath(DirectoryPathToArray(value, true));
                m_completeDirectories = val;

                CompletePath = FileUtils.Combine(DirectoryName, FileUtils.Combine(m_completeDirectories, FileName, "/"), "/");
            }
        }

        public string CompletePath
        {
            get => m_completePath;
            set => m_completePath = value;
        }

        public string DirectoryName
        {
            get => m_directoryName;
            set
            {
                // Forces a leading and trailing slash: "docs" becomes "/docs/", and null becomes
                // "/".
                if (value?.StartsWith("/") == true)
                    m_directoryName = value;
                else
                    m_directoryName = "/" + value;

                if (!m_directoryName.EndsWith("/"))
                    m_directoryName += "/";
            }
        }

        public byte[] DownloadedItem
        {
            get => m_downloadedItem;
            set => m_downloadedItem = value;
        }

        public DateTime? FileModifiedDate
        {
            get => m_fileModifiedDate;
            private set => m_fileModifiedDate = value;
        }

        public string FileName
        {
            get => m_filename;
            set => m_filename = value;
        }

        public CompletionCode Connect(string host, int port, bool useSSL, string username, SecretString password)
        {
            // When already connected only internet availability is checked; the stored host and
            // credentials are not compared with the arguments.
            if (m_isConnected)
            {
                if (!PingManager.HasActiveInternetConnection)
                    return CompletionCode.FAIL_NOT_CONNECTED;

                return CompletionCode.SUCCESS;
            }

            m_webDavClient.Host = host;
            m_webDavClient.Port = port;
            m_webDavClient.User = username;
            m_webDavClient.Password = password;
            m_webDavClient.UseSsl = useSSL;

            CompletionCode result = m_webDavClient.Connect();

            // FAIL_ALREADY_CONNECTED counts as a started connection and falls through to the wait.
            if (result != CompletionCode.SUCCESS && result != CompletionCode.FAIL_ALREADY_CONNECTED)
                return result;

            // Waits up to five seconds for the Connected handler to signal; the timeout is
            // detected below through m_isConnected.
            _ = m_connectionWaitHandle.WaitOne(5000);

            if (!m_isConnected)
            {
                // Without the event, a missing network reports FAIL_NOT_CONNECTED; otherwise the
                // client's disconnection reason is returned.
                if (!PingManager.IsNetworkAvailable)
                    return CompletionCode.FAIL_NOT_CONNECTED;
                else
                    return m_webDavClient.DisconnectionReason;
            }
            else
                return CompletionCode.SUCCESS;
        }


        /// <summary>
        /// Lists DirectoryName and looks for an entry named FileName; a failed listing throws from
        /// ValidateResult because showMessage is true.
        /// </summary>
        public bool GetConnections()
        {
            try
            {
                nint transferId = m_webDavClient.List(DirectoryName);

                IIxdaZoResult result = GetTransferCompleted(transferId, 8000);
                if (!ValidateResult(result, true))
                {
                    return false;
                }

                foreach (var webdavItem in result.GetList())
                {
                    if (webdavItem.Name == FileName)
                    {
                        // Downloads only when the stored time stamp is unknown or differs;
                        // otherwise DownloadedItem keeps its earlier content and true is returned.
                        if (FileModifiedDate == null || FileModifiedDate.Value != webdavItem.LastModified)
                        {
                            // The buffer is sized from the Size reported in the listing.
                            DownloadedItem = new byte[webdavItem.Size];
                            transferId = m_webDavClient.Download(CompletePath, DownloadedItem);
                            result = GetTransferCompleted(transferId, 8000);

                            if (!(result is { Result: CompletionCode.SUCCESS }))
                                return false;

                            // The time stamp is recorded only after the download succeeds, so a
                            // failed download is retried next time.
                            FileModifiedDate = webdavItem.LastModified;
                        }

                        return true;
                    }
                }

                // An absent file counts as success with empty content.
                DownloadedItem = Array.Empty<byte>();
                return true;
            }
            catch (Exception ex)
            {
                // Clearing the time stamp makes the next call download again before the exception
                // is rethrown.
                FileModifiedDate = null;
                _ = LogService.LogSilentError(ex);
                throw;
            }
        }

        public bool NeedsRefresh()
        {
            try
            {
                // Any state that cannot be confirmed, such as no internet, a failed listing or an
                // exception, reports that a refresh is needed.
                if (!PingManager.HasActiveInternetConnection)
                    return true;


                // Lists the file path itself and treats the first entry as the file; an empty
                // listing means no refresh.
                nint transferId = m_webDavClient.List(CompletePath);
                IIxdaZoResult list = GetTransferCompleted(transferId, 8000);
                if (!ValidateResult(list))
                    return true;

                var directoryItems = list.GetList();
                if (!directoryItems.Any())
                    return false;

                var directoryItem = directoryItems.First();

                return FileModifiedDate == null || FileModifiedDate.Value != directoryItem.LastModified;
            }
            catch (Exception ex)
            {
                LogService.LogDebug("NeedsRefresh error: " + ex, DebugLevel.Error);
                return true;
            }
        }

        public bool SaveConnection(byte[] byteArray)
        {
            try
            {
                // The upload uses the same eight-second polling budget as the downloads.
                nint transferId = m_webDavClient.Upload(byteArray, CompletePath);
                IIxdaZoResult result = GetTransferCompleted(transferId, 8000);

                return ValidateResult(result);
            }
            catch (Exception ex)
            {
                bool oops = LogService.LogSilentError(ex);
                return false;
            }
            finally
            {
                // Cleared on success or failure, so the next GetConnections downloads the file
                // again even though this upload produced it.
                FileModifiedDate = null;
            }
        }

        private string DirectoryArrayToPath(string[] directories)
        {
            string result = string.Empty;

            foreach (string directory in directories)
            {
                result += directory + "/";
            }

            return result;
        }

        private string[] DirectoryPathToArray(string directories, bool raw = false)
        {
            string[] dirSplit = directories.Split('/');
            if (raw)
            {
                // In raw mode the last segment, the file name, is dropped.
                dirSplit = dirSplit.Take(dirSplit.Length - 1).ToArray();
            }
            return dirSplit;
        }

        private IIxdaZoResult GetTransferCompleted(nint id, int nbMillisecondsTry = 5000)
        {
            ITransferProgress prog = new TransferProgress();
            var nbms = 0;
            // Polls every 200 ms until progress is null, reports completion or the budget is
            // spent; an 8000 ms budget allows at most 40 peeks.
            while (prog != null && !prog.Completed && nbms < nbMillisecondsTry)
            {
                Thread.Sleep(200);
                prog = m_webDavClient.PeekTransferProgress(id);
                nbms += 200;
            }

            IIxdaZoResult result = m_webDavClient.GetCompletedTransfer(id);
            // A transfer with no completed result is aborted so it does not keep running after the
            // caller gives up.
            if (result == null)
                m_webDavClient.Abort(id);

            return result;
        }

        private void m_webDavClient_Connected(object sender, EventArgs e)
        {
            m_isConnected = true;
            // Registers Close for shutdown only once connected; Set releases the wait in Connect.
            Services.Application.ShutdownRequested += Close;
            _ = m_connectionWaitHandle.Set();
        }

        // The connection, and the native threads that serve it, end when the application shuts down.
        private bool Close()
        {
            m_webDavClient.Disconnect();
            return true;
        }

        private void m_webDavClient_Disconnected(object sender, EventArgs e)
        {
            // Unregisters Close and clears the time stamp so the file is downloaded again after
            // reconnecting.
            Services.Application.ShutdownRequested -= Close;
            m_isConnected = false;
            FileModifiedDate = null;
        }

        private bool ValidateResult(IIxdaZoResult result, bool showMessage = false)
        {
            // Without showMessage a failure just returns false; with it, every failure throws
            // instead of returning.
            if (result == null || result.Result != CompletionCode.SUCCESS)
            {
                if (!m_isConnected)
                {
                    if (showMessage)
                    {
                        // While disconnected the exception carries the client's disconnection
                        // reason rather than the transfer code.
                        throw new NetworkErrorException(MsgResources.UnableToLoadTheData + Environment.NewLine + Environment.NewLine + m_webDavClient.DisconnectionReason);
                    }
                }


                if (showMessage)
                {
                    string message = string.Empty;
                    if (result == null)
                        message += CompletionCode.FAIL;
                    else
                    {
                        message += result.Result;
                        // A missing path adds a hint asking the user to check the configured path.
                        if (result.Result == CompletionCode.FAIL_PATH_DOES_NOT_EXIST)
                            message += Environment.NewLine + MsgResources.ErrorTryingToDownloadTheFilePleaseMakeSureThePathExistsAndIsCorrect;
                    }

                    throw new Exception(MsgResources.UnableToLoadTheData + Environment.NewLine + Environment.NewLine + message);
                }

                return false;
            }

            return true;
        }
    }
}
