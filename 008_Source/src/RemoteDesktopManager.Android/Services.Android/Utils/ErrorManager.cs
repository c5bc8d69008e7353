/*
 * Decides, for an exception raised anywhere in the application, whether it is absorbed here.
 * HandleError runs an ordered chain of type-and-message tests built on IsException, each of which
 * searches the whole InnerException chain. A match is logged, shown to the user, ignored or handed
 * to ProcessConnectionException, which chooses between offline mode, a cancelled connection and an
 * error dialog and updates ConnectionManager's ready and cancelled flags. HandleError returns
 * false only when no rule matches and StackContainsApplicationCode finds an application path in
 * the outer stack trace. A static flag makes any nested call return true at once.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{    
    public static class ErrorManager
    {
        /// <summary>
        /// Set for the duration of one HandleError call. While it is set, any further call returns
        /// true without inspecting its exception, including a call made from code that HandleError
        /// itself invokes. Being static, it is shared by every thread.
        /// </summary>
        static bool HandlingError;
        /// <summary>
        /// Returns true when the exception has been dealt with here and false when the caller must
        /// treat it as unhandled. Rules are tried in order and the first match wins, so a specific
        /// message test must stay above a broader one for the same type. For example, an
        /// SqlException containing "Login failed for user '" takes the rule that passes the VPN
        /// hint, before it can reach the generic SQL rule further down.
        /// </summary>
        public static bool HandleError(Exception exception)
        {
            if (HandlingError)
            {
                return true;
            }
            // Set before the try so that the finally block always clears it, whichever branch
            // returns.
            HandlingError = true;
            try
            {
                // Thread aborts are swallowed without even a debug log.
                if (IsException<System.Threading.ThreadAbortException>(exception))
                {
                    return true;
                }

                if (IsException<ObjectDisposedException>(exception))
                {
                    LogManager.LogDebug(exception);
                    return true;
                }

                // The second test uses Exception as T, so an exception of any type carrying that
                // message anywhere in its inner chain matches.
                if (IsException<System.IO.FileNotFoundException>(exception, "The capture screen command line tool could not be found") || IsException<Exception>(exception, "The screen capture process could not be started"))
                {
                    LogManager.LogDebug(exception);
                    UIService.ShowErrorMessage(exception.Message, false);
                    return true;
                }

                if (IsException<RDMSLoginException>(exception))
                {
                    LogManager.LogDebug(exception);
                    var result = UIService.ShowErrorMessage(exception.Message, false);
                    return true;
                }

                //Connection exception
                if (IsException<System.Net.WebException>(exception, MsgResources.TheUnderlyingConnectionWasClosed, MsgResources.RequestWasCanceled, "An exception occurred during a WebClient request", "The remote host closed the connection", "The operation has timed out")
                    || IsException<Exception>(exception, "Unable to connect to the remote server")
                    || IsException<GoOfflineException>(exception)
                    || IsException<System.Net.Sockets.SocketException>(exception))
                {
                    LogManager.LogDebug(exception);
                    // The original exception is kept as InnerException. ProcessConnectionException
                    // checks for TryGoOfflineException to keep this case out of its user-cancel
                    // branches.
                    exception = new TryGoOfflineException(exception.Message, exception);
                    ErrorManager.ProcessConnectionException(DataSourceManager.DataSource, exception);
                    return true;
                }

                if (IsException<System.Net.WebException>(exception, "The underlying connection was closed: Could not establish trust relationship for the SSL/TLS secure channel")
                    || IsException<System.IO.FileNotFoundException>(exception, "The underlying connection was closed: Could not establish trust relationship for the SSL/TLS secure channel")
                    || IsException<MissingMethodException>(exception))
                {
                    LogManager.LogDebug(exception);
                    var result = UIService.ShowErrorMessage(MsgResources.ApplicationRequiredDotNetFramework46, true);
                    return true;
                }

                if (IsException<InvalidComObjectException>(exception, "COM object that has been separated from its underlying RCW cannot be used."))
                {
                    return true;
                }

                if (IsException<System.Web.Services.Protocols.SoapException>(exception, "Command failed") || IsException<Exception>(exception, "Unable to delete save dashlane login data"))
                {
                    LogManager.LogDebug(exception);
                    return true;
                }

                if (IsException<System.ComponentModel.Win32Exception>(exception, "The requested service provider could not be loaded or initialized")
                    || IsException<System.ComponentModel.Win32Exception>(exception, "The process cannot access the file because it is being used by another process")
                    || IsException<System.ComponentModel.Win32Exception>(exception, "The directory name is invalid"))
                   
                {
                    //Don't say anything
                    return true;
                }

                // The logging call used here does not pass back through error handling, so the
                // access violation is recorded without re-entering this method.
                if (IsException<AccessViolationException>(exception, "Attempted to read or write protected memory. This is often an indication that other memory is corrupt.")
                    || IsException<AccessViolationException>(exception, "Attempted to read or write protected memory. This is often an indication that other memory is corrupt. (Exception from HRESULT: 0x80004005 (E_FAIL))")
                    || IsException<AccessViolationException>(exception, "Cannot execute code from a managed assembly"))
                {
                    var remove = LogManager.LogSilentErrorWithoutErrorHandling(exception);
                    return true;
                }

                // Assembly load failures are swallowed without any log entry.
                if (IsException<System.IO.FileNotFoundException>(exception, "Could not load file or assembly"))
                {
                    return true;
                }

                if (IsException<System.Runtime.InteropServices.SEHException>(exception, "A .NET exception is not mapped to an external exception."))
                {
                    LogManager.LogSilentErrorWithoutErrorHandling(exception);
                    return true;
                }

                if (IsException<System.IO.FileNotFoundException>(exception, "The specified file is not an application manifest"))
                {
                    LogManager.LogDebug(exception);
                    var result = UIService.ShowErrorMessage(MsgResources.IISMustBeInstalledToAccessThisFeature, false);
                    return true;
                }

                // These SQL failures are logged silently and then routed with the VPN hint.
                // ProcessConnectionException uses that hint only on its path without offline mode,
                // where it shows the unable-to-connect dialog.
                if (IsException<System.Data.SqlClient.SqlException>(exception, "Network-related or instance-specific error occurred while establishing a connection to SQL Server")
                    || IsException<System.Data.SqlClient.SqlException>(exception, "Login failed for user '")
                    || IsException<System.Data.SqlClient.SqlException>(exception, "Timeout expired.  The timeout period elapsed prior to completion of the operation or the server is not responding")
                    || IsException<System.Data.SqlClient.SqlException>(exception, "The wait operation timed out")
                    || IsException<System.Data.SqlClient.SqlException>(exception, "A network-related or instance-specific error occurred while establishing a connection to SQL Server")
                    || IsException<System.Data.SqlClient.SqlException>(exception, "A severe error occurred on the current command.  The results, if any, should be discarded"))
                {
                    var remove = LogManager.LogSilentErrorWithoutErrorHandling(exception);
                    ProcessConnectionException(DataSourceManager.DataSource, exception, MsgResources.UnableToAccessDatabaseCheckVPN);
                    return true;
                }

                // A user cancel is routed to connection handling without logging.
                if (IsException<UserCancelConnectionException>(exception))
                {
                    ProcessConnectionException(DataSourceManager.DataSource, exception);
                    return true;
                }

                if (IsException<System.IO.FileNotFoundException>(exception, "Unrecognized reparse point"))
                {
                    LogManager.LogDebug(exception);
                    UIService.ShowRequiredInstall(MsgResources.PleaseInstallPowerShell, @"\Windows\System32\WindowsPowerShell\v1.0\powershell.exe");
                    return true;
                }

                if (IsException<Exception>(exception, "You have FIPS-Compliant Algorithms Enabled"))
                {
                    LogManager.LogDebug(exception);
                    UIService.ShowErrorMessage(MsgResources.FIPSMustBeEnabled, false);
                    return true;
                }

                if (IsException<System.IO.FileNotFoundException>(exception, "Could not load file or assembly 'VMware.VimAutomation.Sdk.Util10Ps"))
                {
                    LogManager.LogDebug(exception);
                    UIService.ShowErrorMessage(MsgResources.PleaseInstallVMwareVSpherePowerCLI, false);
                    return true;
                }

                if (IsException<InvalidCastException>(exception, "Unable to cast object of type 'System.Object' to type 'System.Management.Automation.PSObject'")
                    || IsException<InvalidCastException>(exception, "Unable to cast object of type 'System.Object' to type 'System.String'"))
                {
                    LogManager.LogDebug(exception);
                    // The fixed text and the exception message are separated by two CRLF pairs,
                    // which gives one blank line between them.
                    var result = UIService.ShowErrorMessage("Unable to send the username and password, please try again later" + "\r\n\r\n" + exception.Message, false);
                    return true;
                }

                if (IsException<System.Runtime.InteropServices.COMException>(exception, "Re-creation of storage file failed. The object requesting the operation currently has this storage file open."))
                {
                    LogManager.LogDebug(exception);
                    var result = UIService.ShowErrorMessage(MsgResources.UnableToCompleteOperationPendingRestart, false);
                    return true;
                }

                if (IsException<System.InvalidOperationException>(exception, "IPC error sending response."))
                {
                    LogManager.LogDebug(exception);
                    return true;
                }

                //Talking to database
                if ((IsException<System.Data.SqlClient.SqlException>(exception) || IsException<MySql.Data.MySqlClient.MySqlException>(exception) || IsException<System.InvalidOperationException>(exception, "Cannot drop database")))
                {
                    ProcessConnectionException(DataSourceManager.DataSource, exception);
                    return true;
                }

                if (IsException<UserSecurityConnectionException>(exception))
                {
                    LogManager.LogDebug(exception);
                    var result = UIService.ShowErrorMessage(exception.Message, false);
                    return true;
                }

                // An exception whose outer stack trace names no application path is logged
                // silently and reported as handled.
                if (!StackContainsApplicationCode(exception))
                {
                    var remove = LogManager.LogSilentErrorWithoutErrorHandling(exception);
                    return true;
                }

                // Only exceptions that reach this point with application code in their stack are
                // reported as unhandled.
                return false;
            }
            finally
            {
                // The flag is cleared even when logging or UI code throws. Without this, every
                // later call would return true unseen.
                HandlingError = false;
            }

        }

        /// <summary>
        /// Checks the exception and then each InnerException in turn for one that is a T. With no
        /// messages given, the type alone decides. Otherwise that exception's Message must contain
        /// at least one of the entries, using case-sensitive ordinal Contains. For example, an
        /// Exception wrapping a WebException that says "The operation has timed out" fails at the
        /// outer level, recurses, and matches on the inner one. Returns false once the chain ends
        /// in null.
        /// </summary>
        public static bool IsException<T>(System.Exception exception, params string[] messages) where T : System.Exception
        {
            if (exception == null)
            {
                return false;
            }

            var typedException = exception as T;
            if (typedException != null)
            {
                if (ArrayUtils.IsNullOrEmpty(messages))
                {
                    return true;
                }
            }

            if (typedException != null && messages != null)
            {
                // Null and empty entries are skipped, because Message.Contains("") is true for
                // every message and would match anything.
                if (messages.Any(c => !string.IsNullOrEmpty(c) && typedException.Message.Contains(c)))
                {
                    return true;
                }
            }

            // This runs even when the current level is of type T but its message did not match, so
            // a deeper exception of the same type can still satisfy the test.
            return IsException<T>(exception.InnerException, messages);
        }

        /// <summary>
        /// Uses the same recursive walk as IsException but compares SqlException.Number against the
        /// codes. With codes {2, 53}, an outer exception wrapping an SqlException whose Number is
        /// 53 fails at the first level and returns true at the second. With no codes, any
        /// SqlException in the chain matches.
        /// </summary>
        public static bool IsSQLException(System.Exception exception, params Int32[] errorCodes)
        {
            if (exception == null)
            {
                return false;
            }

            var sqlException = exception as System.Data.SqlClient.SqlException;
            if (sqlException != null)
            {
                if (ArrayUtils.IsNullOrEmpty(errorCodes))
                {
                    return true;
                }
            }

            if (sqlException != null && errorCodes != null)
            {
                if (errorCodes.Any(c => sqlException.Number == c))
                    return true;
            }

            return IsSQLException(exception.InnerException, errorCodes);
        }

        /// <summary>
        /// Chooses what a failed data source connection leads to. When offline mode is available,
        /// the source goes offline at once for a GoOfflineException, for a source set to go offline
        /// automatically, or while offline mode is being kept. A user cancel only marks the
        /// connection cancelled, going offline first if the source was going online. Any other
        /// error asks the user, unless the source is already offline. Without offline mode, a user
        /// cancel just marks the connection cancelled, and any other error shows the dialog with
        /// the optional message.
        /// </summary>
        public static void ProcessConnectionException(BaseConnectionDataSource connectionDataSource, System.Exception e, string message = null)
        {
            if (OfflineManager.OfflineModeAvailable(connectionDataSource))
            {
                if (e is GoOfflineException || connectionDataSource.AutoGoOffline || RepositoryManager.KeepOfflineMode)
                {
                    ConnectionManager.IsReady = true;
                    OfflineManager.GoOffline(connectionDataSource, true);
                }
                else if (e is UserCancelConnectionException && !(e is TryGoOfflineException))
                {
                    if (connectionDataSource.IsGoingOnline)
                    {
                        OfflineManager.GoOffline(connectionDataSource, true);
                    }
                    ConnectionManager.DataSource.UserCancelled = true;
                }
                else
                {
                    // Already offline: no dialog is shown and the flags are left unchanged.
                    if (OfflineManager.IsOffline)
                    {
                        return;
                    }

                    // A result of None is treated as the choice to go offline. Success is read
                    // back from OfflineManager.IsOffline. If going offline did not take effect,
                    // control falls through and the connection is marked not ready and cancelled.
                    DialogResult ret = UIService.ShowUnableToConnectToDataSource(connectionDataSource, e, null, true);
                    if (ret == DialogResult.None)
                    {
                        ConnectionManager.IsReady = true;
                        OfflineManager.GoOffline(connectionDataSource, true);
                        if (OfflineManager.IsOffline)
                        {
                            UIService.ShowMessage(MsgResources.TheDatasourceIsOfflineTheOfflineModeHasBeenActivatedForTheCurrentDatasource);
                            return;
                        }
                    }
                    ConnectionManager.IsReady = false;
                    ConnectionManager.DataSource.UserCancelled = true;
                }
            }
            else
            {
                // TryGoOfflineException is excluded here as well, so a wrapped connection failure
                // always shows the dialog.
                if (e is UserCancelConnectionException && !(e is TryGoOfflineException))
                {
                    ConnectionManager.DataSource.UserCancelled = true;
                }
                else
                {
                    // The message, null unless the caller passed one such as the VPN hint, is
                    // forwarded to the dialog.
                    UIService.ShowUnableToConnectToDataSource(connectionDataSource, e, message);
                    ConnectionManager.IsReady = false;
                    ConnectionManager.DataSource.UserCancelled = true;
                }
            }
        }

        /// <summary>
        /// Only the outer exception's trace is inspected; inner exceptions are not. The trace is
        /// lower-cased, or empty when absent, so the lower-case markers match regardless of the
        /// path's casing. For example, a frame under …\RDM\Source\… becomes \rdm\source and
        /// matches. With no trace, every test fails and the method returns false.
        /// </summary>
        public static bool StackContainsApplicationCode(System.Exception exception)
        {
            if (exception == null)
            {
                return false;
            }
            string sStackTrace = exception.StackTrace != null ? exception.StackTrace.ToLower() : string.Empty;
            if (sStackTrace.Contains("\\rdm\\source"))
            {
                return true;
            }
            if (sStackTrace.Contains("c:\\users\\devuser\\documents\\rdm"))
            {
                return true;
            }

            // This substring can match either a file path or a type name that appears in a frame.
            return sStackTrace.Contains("services.android");
        }


    }
}
