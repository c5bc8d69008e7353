/*
 * Wraps the server web client's calls so that each request goes through one retry-and-error policy
 * before its result reaches callers. RetrieveArray, RetrieveData and RetrieveResult hand a
 * delegate to RetrieveValue. RetrieveValue runs the delegate, decides from the result or the
 * exception whether to retry, fail, go offline or report a user cancel, and delegates retries to
 * RetryConnection. The Call methods are the delegates themselves, each forwarding to one web
 * client operation. The Login methods first run PrepareLogin through TryAndRetury. The
 * UserCanceled and _useLastStoredToken flags and the DataSource login state are shared by all of
 * these paths.
 */
using System;
using System.Net;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Server.ApiWrapper;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public sealed partial class RDMSWebApiClient : IRDMSClient
    {
        public BaseResultEntity UpdateLogEntryEnd(LogConnectionClosedInfo logEntryId, DateTime endDateTime, string closePrompt)
        {
            // The closed-connection info is converted to an entity, and RetrieveResult turns a
            // null reply into a Failed result instead of returning null.
            return RetrieveResult(() => WebClient.UpdateLogEntryEnd(logEntryId.ToEntity()));
        }

        /// <summary>
        /// Writes the server's profiler log entries to the local log, one block per entry, and only
        /// when remote profiling is enabled; a null login info is ignored.
        /// </summary>
        static void LogServerProfiles(RDMSLoginInfo loginInfo)
        {
            if (loginInfo == null)
            {
                return;
            }

            if (!ProfileService.IsRemoteEnabled)
            {
                return;
            }

            if (!loginInfo.ProfilerLogs.IsNullOrEmpty())
            {
                loginInfo.ProfilerLogs.ForEach(LogManager.LogBlock);
            }
        }

        /// <summary>
        /// Keeps the client's profiler flag in step with the remote profiling setting; does nothing
        /// until a web client exists.
        /// </summary>
        void UpdateWebClientProfiler()
        {
            if (webClient == null)
            {
                return;
            }

            webClient.ProfilerEnabled = ProfileService.IsRemoteEnabled;
        }

        #region TryAndRetury

        /// <summary>
        /// Returns null when the user has already canceled or the call yields null. An AccessDenied
        /// result (with a stored token), a "UserCanceled" error or any WebException other than 503
        /// is retried once through RetryConnection. A 503 becomes TryGoOfflineException.
        /// </summary>
        T RetrieveValue<T>(Func<T> afunc, ExecuteActionLogMode logLevel = ExecuteActionLogMode.Event) where T : BaseResultEntity
        {
            if (UserCanceled)
            {
                return null;
            }

            string message = "";

            if (DebugStopwatchManager.IsProfilingEnabled)
            {
                // The prefix is empty, so for a delegate method named CallGetGroupNames the label
                // becomes ": CallGetGroupNames".
                message = string.Format("{0}: {1}", message, afunc.ExtractDelegateMethodName());
            }

            using (DebugStopwatchManager.Create(message, true))
            {
                T val;

                try
                {
                    val = afunc();

                    if (val == null)
                    {
                        return null;
                    }

                    // Only a session that reused a stored token is marked logged off and retried
                    // on AccessDenied; otherwise the AccessDenied result is returned as is.
                    if (_useLastStoredToken)
                    {
                        if (val.Result == SaveResult.AccessDenied)
                        {
                            DataSource.IsLogged = false;
                            return this.RetryConnection(afunc, message);
                        }
                    }

                    if (val.ErrorMessage == "UserCanceled")
                    {
                        // Without a stored token there is nothing to log in again with, so the
                        // cancel is raised to the caller instead of retried.
                        if (!_useLastStoredToken)
                        {
                            throw new UserCancelConnectionException();
                        }

                        return this.RetryConnection(afunc, message);
                    }

                    return val;
                }
                catch (UserCancelConnectionException)
                {
                    // Rethrown so the generic catch below does not log it and start a second
                    // attempt.
                    throw;
                }
                catch (WebException ex)
                {
                    var httpResponse = ex.Response as HttpWebResponse;
                    // A 401 goes straight to a retry, with no logging and no offline check.
                    if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        return this.RetryConnection(afunc, message);
                    }
                    switch (logLevel)
                    {
                        case ExecuteActionLogMode.Event:
                            // In Event mode, a true return from the logger turns the failure into
                            // a user cancel carrying the web error text. Other modes log nothing.
                            if (LogManager.LogSilentError(ex))
                            {
                                throw new UserCancelConnectionException(ex.Message);
                            }
                            break;
                        case ExecuteActionLogMode.Profiler:
                            LogManager.LogDebug(ex);
                            break;
                    }

                    // A 503 means the server is unavailable, so the caller is told to switch
                    // offline instead of retrying.
                    if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        throw new TryGoOfflineException(ex.Message);
                    }

                    return this.RetryConnection(afunc, message);
                }
                catch (System.Exception ex)
                {
                    if (!UserCanceled)
                    {
                        LogManager.LogSilentError(ex);
                    }

                    // Any other exception is logged unless the user canceled, then the code pauses
                    // 300 ms and falls through to the single retry below.
                    System.Threading.Thread.Sleep(300);
                }

                if (UserCanceled)
                {
                    return null;
                }
                try
                {
                    // Second and last attempt. A 503 here also becomes TryGoOfflineException,
                    // other web errors propagate unchanged, and any other failure yields null only
                    // when the user canceled meanwhile.
                    return this.RetryConnection(afunc, message);
                }
                catch (UserCancelConnectionException)
                {
                    throw;
                }
                catch (WebException ex)
                {
                    var httpResponse = ex.Response as HttpWebResponse;
                    if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        throw new TryGoOfflineException(ex.Message);
                    }
                    else
                    {
                        throw;
                    }
                    
                }
                catch
                {
                    if (UserCanceled)
                    {
                        return null;
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// A null from RetrieveValue is logged and mapped to an empty array, so callers never
        /// receive null.
        /// </summary>
        T[] RetrieveArray<T>(Func<InfoMultipleDataEntity<T>> afunc) 
        {
            InfoMultipleDataEntity<T> retVal = RetrieveValue(afunc);
            if (retVal == null)
            {
                PrepareToRetryConnection(afunc);
                return new T[0];
            }

            return retVal.Data;
        }

        /// <summary>
        /// Same as RetrieveArray, but a missing reply yields default(T), for example null for
        /// strings or false for bools.
        /// </summary>
        T RetrieveData<T>(Func<InfoDataEntity<T>> afunc)
        {
            InfoDataEntity<T> retVal = RetrieveValue(afunc);
            if (retVal == null)
            {
                PrepareToRetryConnection(afunc);
                return default(T);
            }
            return retVal.Data;
        }

        /// <summary>
        /// A null outcome is replaced by a new result marked Failed, so callers can always read
        /// Result.
        /// </summary>
        BaseResultEntity RetrieveResult<T>(Func<T> afunc) where T : BaseResultEntity
        {
            BaseResultEntity result = RetrieveValue(afunc);
            if (result == null)
            {
                PrepareToRetryConnection(afunc);
                result = new BaseResultEntity();
                result.Result = SaveResult.Failed;
            }
            return result;
        }

        /// <summary>
        /// Runs PrepareLogin first and then calls the delegate once; this method itself does not
        /// retry.
        /// </summary>
        T TryAndRetury<T>(Func<T> func) where T : BaseResultEntity
        {
            PrepareLogin();
            return func();
        }

        /// <summary>
        /// Only logs that no data came back. Any reconnection has already happened inside
        /// RetrieveValue.
        /// </summary>
        void PrepareToRetryConnection<T>(Func<T> func)
        {
            string message = "";

            if (DebugStopwatchManager.IsProfilingEnabled)
            {
                message = string.Format("{0}: {1}", message, func.ExtractDelegateMethodName());
            }

            LogManager.LogSilentError(string.Format("{0}: No data available on this server, retrying to connect", message));
        }


        /// <summary>
        /// Pauses 300 ms and pumps pending UI messages, then logs off the data source without the
        /// flag, timing the retry under the caller's label. The delegate is then called once more.
        /// </summary>
        T RetryConnection<T>(Func<T> func, string message) where T : BaseResultEntity
        {
            System.Threading.Thread.Sleep(300);
            Application.DoEvents();

            DataSource.Logoff(false);
            using (DebugStopwatchManager.Create(message + ": RetryConnection", true))
            {
                T result;
                try
                {
                    result = func();
                }
                catch (NullReferenceException)
                {
                    // A NullReferenceException while the web client is gone is reported as null.
                    // With a client present, it propagates.
                    if (webClient == null)
                    {
                        return null;
                    }

                    throw;
                }
                if (result == null)
                {
                    return null;
                }

                // Access still denied after the retry is treated as a user cancel, which stops
                // further attempts.
                if (result.Result == SaveResult.AccessDenied)
                {
                    throw new UserCancelConnectionException();
                }

                return result;
            }
        }

        #endregion TryAndRetury


            #region Backup

            /// <summary>
            /// Asks the server to back up immediately; no result entity is returned.
            /// </summary>
            InfoDataEntity<bool> BackupDatabaseSettings()
            {
                WebClient.BackupNow();
                return null;
            }

            /// <summary>
            /// Returns the server-generated set of alternate backup codes as an array of strings.
            /// </summary>
            InfoDataEntity<string[]> GetAlternateBackupCodes()
            {
                return WebClient.GenerateAlternateBackupCodes();
            }

            #endregion Backup


        #region 

        /// <summary>
        /// The Login variants run PrepareLogin through TryAndRetury before making the matching Call
        /// request.
        /// </summary>
        InfoDataEntity<bool> LoginAndGenerateSendAlternateEmailValidationCode()
        {
            return TryAndRetury(CallGenerateSendAlternateEmailValidationCode);
        }

        /// <summary>
        /// Uses the webClient field directly, as do the other Call methods written with the
        /// lowercase name, rather than the WebClient property.
        /// </summary>
        InfoDataEntity<bool> CallGenerateSendAlternateEmailValidationCode()
        {
            return webClient.GenerateSendAlternateEmailValidationCode();
        }

        InfoDataEntity<AccountInfoEntity> LoginAndGetAccountInfo()
        {
            return TryAndRetury(CallGetAccountInfo);
        }

        InfoDataEntity<AccountInfoEntity> CallGetAccountInfo()
        {
            return webClient.GetAccountInfo();
        }

        /// <summary>
        /// Each Call method forwards to one web client operation and returns its reply entity
        /// unchanged, so it can be passed as a delegate to the Retrieve helpers.
        /// </summary>
        InfoMultipleDataEntity<ConnectionStateInformation> CallGetAllConnectionStates()
        {
            return WebClient.GetAllConnectionStates();
        }


        InfoDataEntity<AuthAnvilSettingsEntity> CallGetAuthAnvilSettings()
        {
            return webClient.GetAuthAnvilSettings();
        }

        InfoDataEntity<BackupJobEntity> CallGetBackupJob()
        {
            return WebClient.GetBackupJob();
        }

        InfoDataEntity<string> CallGetConnectionCacheID()
        {
            return WebClient.GetConnectionCacheID();
        }


        InfoDataEntity<string> CallGetConnectionOverridesHash()
        {
            return WebClient.GetConnectionOverridesHash();
        }

        InfoDataEntity<DataSourceInfoEntity> CallGetDataSourceInfo()
        {
            return WebClient.GetDataSourceInfo();
        }

        InfoMultipleDataEntity<DataSourceSettingHistoryEntity> CallGetDataSourceSettingHistories()
        {
            return WebClient.GetDataSourceSettingHistories();
        }


        InfoDataEntity<DuoSettingsEntity> LoginAndGetDuoSettings()
        {
            return TryAndRetury(CallGetDuoSettings);
        }

        InfoDataEntity<DuoSettingsEntity> CallGetDuoSettings()
        {
            // Passes whether the server supports encrypted Duo fields, taken from
            // DataSource.ServerInfo, so the request matches what the server can return.
            return webClient.GetDuoSettings(DataSource.ServerInfo.SupportsEncryptedDuoFields);
        }


        InfoDataEntity<bool> LoginAndGetForcePublicIPValidation()
        {
            return TryAndRetury(CallGetForcePublicIPValidation);
        }

        InfoDataEntity<bool> CallGetForcePublicIPValidation()
        {
            return webClient.GetForcePublicIPValidation();
        }

        InfoMultipleDataEntity<GroupInfoEntity> CallGetGroupInfos()
        {
            return WebClient.GetGroupInfos();
        }

        InfoMultipleDataEntity<string> CallGetGroupNames()
        {
            return WebClient.GetGroupNames();
        }

        InfoMultipleDataEntity<ConnectionHistoryEntity> CallGetHistoryDeleted()
        {
            return WebClient.GetHistoryDeleted();
        }

        InfoMultipleDataEntity<string> CallGetLoggedUserNames()
        {
            return WebClient.GetLoggedUserNames();
        }

        InfoMultipleDataEntity<string> CallGetLogProfilers()
        {
            return WebClient.GetLogProfilers();
        }

        InfoMultipleDataEntity<string> CallGetMachineNames()
        {
            return WebClient.GetMachineNames();
        }

        InfoMultipleDataEntity<ConnectionLogEntity> CallGetOpenedConnections()
        {
            return WebClient.GetOpenedConnections();
        }

        InfoDataEntity<string> CallGetPersonnalConnectionCacheID()
        {
            return WebClient.GetPersonnalConnectionCacheID();
        }

        /// <summary>
        /// Returns the personal connections as one string entity, not as a multiple-data entity
        /// like the list calls around it.
        /// </summary>
        InfoDataEntity<string> CallGetPersonnalConnections()
        {
            return WebClient.GetPersonnalConnections();
        }

        InfoMultipleDataEntity<RepositoryEntity> CallGetRepositories()
        {
            return WebClient.GetRepositories();
        }

        InfoMultipleDataEntity<RoleInfoEntity> CallGetRoleInfos()
        {
            return WebClient.GetRoleInfos();
        }


    #endregion
    }
}
