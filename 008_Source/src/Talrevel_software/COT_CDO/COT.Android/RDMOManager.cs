/*
 * Keeps one shared RDMO session for the app and routes every server call through a lazily created
 * web client. The session is held in static fields: the last login info, an in-memory secure copy
 * of the password, and a logged-in flag. Most operations first call LoginAssertConditions, which
 * calls Login only when the flag is false. Login takes credentials from the options, from the
 * cached secure password or from a login dialog, and on success stores the password and hands the
 * login info to the client. Backup and Restore are mirror pipelines: UTF-8 text is GZip-compressed
 * and encrypted on upload, and downloaded bytes are decrypted, decompressed and deserialized. The
 * sync helpers compare the server's data source list with the local option lists, dropping entries
 * that are gone and adding new ones. The registration methods send GET requests with escaped query
 * values and read a "code=N" reply.
 */
using Core;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Managers.SystemManager;
using Daldevel.Utils;
using Daldevel.Utils.Android;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Xml.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// This manager wraps most of the RDMO related operations in the app.
    /// </summary>
    public static class RDMOManager
    {
        /// <summary>
        /// Wrapper class for the RDMO web client.
        /// </summary>
        public class CloudManagerWrapper : ICloudDataSource
        {
            /// <summary>
            /// Holds no state of its own; each interface member reads or calls the static manager,
            /// so the client always sees the current server URL and session.
            /// </summary>
            public CloudManagerWrapper()
            {
            }

            /// <summary>
            /// Forwards to RDMOManager.Server, which reads RDMOUrl from the options on every
            /// access, so a changed URL takes effect on the next call.
            /// </summary>
            string ICloudDataSource.Server
            {
                get
                {
                    return Server;
                }
            }

            /// <summary>
            /// Forwards as a non-forced, silent login and discards its bool result. Silent only
            /// suppresses the invalid-credentials error box; if no password is stored, Login can
            /// still show the login dialog.
            /// </summary>
            void ICloudDataSource.Login()
            {
                Login(false, true, RDMOLoginDialogSource.UserLicense);
            }

            /// <summary>
            /// Forwards to the static Logoff, so reset decides whether the cached secure password
            /// is kept.
            /// </summary>
            void ICloudDataSource.Logoff(bool reset)
            {
                Logoff(reset);
            }
        }

        /// <summary>
        /// Reply from the last WebProxy.Login call. It is null before any login and is cleared at
        /// the start of each attempt. The subscription properties read from it and fall back to
        /// null or None when it is null.
        /// </summary>
        private static RDMOLoginInfo _RDMOLoginInfo = null;
        /// <summary>
        /// In-memory copy of the password from the last successful login. It is set to null after a
        /// failed login or Logoff(true). Login prefers it over the password stored in the options.
        /// </summary>
        private static SecureString RDMOPassword;
        /// <summary>
        /// Created on first use by WebProxy and never set back to null; Logoff only calls
        /// ResetWebClient on it.
        /// </summary>
        private static IRDMOClient _RDMOWebClient;
        /// <summary>
        /// Becomes true only on a successful Login or through the public IsLogged setter. It is set
        /// to false by a failed login and by Logoff.
        /// </summary>
        private static bool _IsLogged;

        /// <summary>
        /// Consts
        /// </summary>
        private static readonly SubscriptionProductType[] databaseSubscriptions = new[]
        {
            SubscriptionProductType.Server,
            SubscriptionProductType.Db
        };


        /// <summary>
        /// Backups the specified online backup data source.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="connections">The connections.</param>
        /// <param name="entryCount">The entry count.</param>
        /// <param name="itemCount">The item count.</param>
        /// <param name="manualBackup">if set to <c>true</c> [manual backup].</param>
        /// <returns></returns>
        public static RDMOSaveBackupResult Backup(BaseConnectionDataSource dataSource, string connections, int entryCount, int itemCount, bool manualBackup)
        {
            // Logs in non-silently if needed. A failed login returns AuthenticationFailure here,
            // while the other backup calls in this class return Error or null.
            if (!LoginAssertConditions(false, RDMOLoginDialogSource.OnlineBackup))
            {
                return RDMOSaveBackupResult.AuthenticationFailure;
            }

            // Without a backup name the server has nowhere to file the upload, so the method
            // returns Error before any encoding or encryption is done.
            if (string.IsNullOrEmpty(dataSource.OnlineBackupDataSourceName))
            {
                return RDMOSaveBackupResult.Error;
            }

            // The connection text is turned into UTF-8 bytes, then GZip-compressed and encrypted
            // by EncryptConnections. Restore reverses this through DecryptConnections. Both using
            // blocks dispose their streams after the upload returns.
            using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(connections)))
            using (Stream stream = EncryptConnections(ms))
            {
                // Metadata that the server stores next to the encrypted payload; machine and user
                // names come from the local environment.
                var backup = new RDMOSaveBackupInfo();
                backup.DataSourceName = dataSource.OnlineBackupDataSourceName;
                backup.MachineName = EnvironmentUtils.MachineName;
                backup.UserName = EnvironmentUtils.UserName;
                backup.EntryCount = entryCount;
                backup.ItemCount = itemCount;
                backup.ManualBackup = manualBackup;
                // A new backup always starts unstarred; StarBackupHistory changes this flag later
                // for a chosen history id.
                backup.Star = false;

                // The encrypted stream is read fully into a byte array for the request, and the
                // server's result is returned unchanged.
                return WebProxy.SaveBackupHistory(backup, StreamUtils.ToArray(stream));
            }

        }

        /// <summary>
        /// Sends an email containing the diagnostic file and exception message. Only sent to Daldevel.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <returns>true if succeeded.</returns>
        public static bool SendErrorMessage(string message)
        {
            // Company and email come from the options, which SendSchemaMessage and
            // SendSupportMessage save from the user's input.
            SentErrorInfo errorInfo = new SentErrorInfo();
            errorInfo.CompanyName = OptionManager.Options.ErrorCompany;
            errorInfo.Email = OptionManager.Options.ErrorEmail;

            // Builds one space-separated line: application name, edition label, assembly version.
            string details = Kernel.ApplicationService.ApplicationName + " " + Kernel.RegistrationService.CurrentEditionLabel + " " + $"{SystemManager.AssemblyVersion}";
            WebProxy.SendErrorMessage(errorInfo.CompanyName, errorInfo.Email, errorInfo.Details, message, details);

            // The web call's outcome is not inspected, so true is returned whenever no exception
            // escapes.
            return true;
        }

        /// <summary>
        /// Indicates if user has its own custom installers available subscriptions
        /// </summary>
        public static DateTime? CustomInstallerSubscriptionExpiration
        {
            get
            {
                // Null when nobody is logged in or the login reply had no custom-installer
                // expiration.
                return _RDMOLoginInfo?.CustomInstallerSubcriptionExpiration;
            }
        }

        /// <summary>
        /// Indicates if user has its own custom installers available subscriptions
        /// </summary>
        public static bool IsExpiredCustomInstaller
        {
            get
            {
                // Compares against local time. For example, an expiration one hour in the past
                // gives true, and one a day ahead gives false.
                if (CustomInstallerSubscriptionExpiration.HasValue)
                {
                    return CustomInstallerSubscriptionExpiration.Value < DateTime.Now;
                }

                // No known expiration, including when nobody is logged in, is treated as expired.
                return true;
            }
        }

        /// <summary>
        /// Indicates if there was a succesful login with RDMO.
        /// </summary>
        public static bool IsLogged
        {
            get
            {
                // Login returns early when this is true, so setting it from outside also skips any
                // new server login.
                return _IsLogged;
            }
            set
            {
                // The setter only flips the flag; it does not touch the cached password, login
                // info or web client.
                _IsLogged = value;
            }
        }

        /// <summary>
        /// The password used when logging in.
        /// </summary>
        public static string LoggedPassword
        {
            get
            {
                // The password is only handed out while a session is active; otherwise callers get
                // null.
                if (IsLogged == false)
                    return null;

                // Converts the secure copy back to a plain string on every read; it is not cached
                // in plain form.
                return StringUtils.FromSecureString(RDMOPassword);
            }
        }

        /// <summary>
        /// The username used when logging in.
        /// </summary>
        public static string LoggedUserName
        {
            get
            {
                if (IsLogged == false)
                    return null;

                // Comes from the options, which Login overwrites with the email typed into the
                // login dialog.
                return OptionManager.Options.RDMOUserName;
            }
        }

        /// <summary>
        /// Indicates if user has its online backup subscription available subscriptions
        /// </summary>
        public static DateTime? OnlineBackupSubscriptionExpiration
        {
            get
            {
                // Null when nobody is logged in or the reply carried no online backup expiration.
                return _RDMOLoginInfo?.OnlineBackupSubscriptionExpiration;
            }
        }

        public static RDMOOnlineBackupSubscriptionPlan OnlineBackupSubscriptionPlan
        {
            get
            {
                // Falls back to None both when nobody is logged in and when the reply holds no
                // plan.
                return _RDMOLoginInfo?.OnlineBackupSubscriptionPlan ?? RDMOOnlineBackupSubscriptionPlan.None;
            }
        }

        /// <summary>
        /// The URL of the server.
        /// </summary>
        public static string Server
        {
            get
            {
                // Read from the options on each access, so there is no cached copy to invalidate.
                return OptionManager.Options.RDMOUrl;
            }
        }

        /// <summary>
        /// RDMO web client (REST API wrapper)
        /// </summary>
        public static IRDMOClient WebProxy
        {
            get
            {
                // Lazily created on first access, with a CloudManagerWrapper so the client can
                // read the server URL and trigger login or logoff through this class.
                if (_RDMOWebClient == null)
                {
                    _RDMOWebClient = new Daldevel.RemoteDesktopManager.RDMOProxy.RDMOWebApiClient(new CloudManagerWrapper());
                }

                return _RDMOWebClient;
            }
        }


        private static string EditionKeyValues
        {
            get
            {
                // Free edition yields an empty string. Otherwise the result is the serial plus a
                // trailing space, which GetVersionInfo trims.
                string editionKeyValues = String.Empty;

                if (!Kernel.RegistrationService.IsFreeEdition)
                    editionKeyValues = Kernel.RegistrationService.Serial + " ";

                return editionKeyValues;
            }
        }


        #region CustomInstaller

        public static RDMOSaveResult AddCustomInstaller(RDMOCustomInstaller customInstaller, byte[] data)
        {
            // Non-silent login check; a failed login becomes a plain Error rather than a distinct
            // authentication result.
            if (LoginAssertConditions(false, RDMOLoginDialogSource.CustomInstaller) == false)
            {
                return RDMOSaveResult.Error;
            }

            // The server reply's Result is converted to RDMOSaveResult through ToRDMO.
            return WebProxy.AddCustomInstaller(customInstaller, data).Result.ToRDMO();
        }

        #endregion

        /// <summary>
        /// Applies the Online Serial Vault license associated to a RDMO User.
        /// </summary>
        /// <returns>true if succeeded.</returns>
        public static bool ApplyUserLicense()
        {
            // The free edition has no serial to apply, so it only logs in and fetches licenses in
            // ApplyUserLicenseForFreePlan.
            if (Kernel.RegistrationService.IsFreeEdition)
                return ApplyUserLicenseForFreePlan();

            try
            {
                //Verify if the user is logged
                if (LoginAssertConditions(false, RDMOLoginDialogSource.UserLicense) == false)
                {
                    return false;
                }

                //Get all RDMO user licenses
                RDMOUserLicense[] allRDMOLicenses = GetUserLicenses();

                //Find a valid RDMO soft serial user license
                RDMOUserLicense validUserLicense = null;
                // Keeps the Soft license with the latest expiration and ignores every other
                // license type. Example: Soft A expiring in three months and Soft B in six months
                // gives B. On equal expirations the first one found is kept because only a
                // strictly later date replaces it.
                foreach (RDMOUserLicense userLicense in allRDMOLicenses)
                {
                    if (userLicense.LicenseType == UserLicenseType.Soft)
                    {
                        if (validUserLicense == null)
                        {
                            validUserLicense = userLicense;
                        }
                        else
                        {
                            if (userLicense.LicenseExpiration > validUserLicense.LicenseExpiration)
                            {
                                validUserLicense = userLicense;
                            }
                        }
                    }
                }
                //Assign the License to the RDM User
                if (validUserLicense != null)
                {
                    // The serial is written only if the registration service accepts it. A
                    // rejected serial falls through to the same error message as finding none.
                    if (Kernel.RegistrationService.ValidateSerial(validUserLicense.LicenseSerial))
                    {
                        // Name and serial are put into the options here but SaveOptions is not
                        // called in this method.
                        OptionManager.Options.RegistrationName = validUserLicense.LicenseName;
                        OptionManager.Options.RegistrationSerial = validUserLicense.LicenseSerial;

                        UIService.ShowMessage($"{string.Format(Properties.MsgResources.YourXSerialNumberIsNowApplied, Kernel.ApplicationService.ApplicationName)}");
                        return true;
                    }
                }

                // Reached both when no Soft license exists and when the chosen serial fails
                // validation.
                UIService.ShowErrorMessage($"{Properties.MsgResources.UnableToFindAValidSerialInTheOnlineSerialVault}");
            }
            catch (Exception Ex)
            {
                // Any exception, including from the web calls, is logged without a message box and
                // the method reports false.
                LogManager.LogSilentError(Ex);
            }

            return false;
        }

        /// <summary>
        /// Creates the account.
        /// </summary>
        /// <param name="createAccountInfo">The create account information.</param>
        /// <returns></returns>
        public static RDMOCreateAccountResult CreateAccount(RDMOCreateAccountInfo createAccountInfo)
        {
            // Needs no login, since the account may not exist yet; only a null request is rejected
            // locally.
            if (createAccountInfo == null)
                return RDMOCreateAccountResult.Error;

            return WebProxy.CreateAccount(createAccountInfo);
        }

        /// <summary>
        /// Delete a RDMO backup.
        /// </summary>
        /// <param name="dataSourceName">Name of the data source.</param>
        /// <returns>Delete result.</returns>
        public static RDMODeleteResult DeleteBackup(string dataSourceName)
        {
            // Non-silent login check, then the server result is mapped through ToRDMODeleteResult.
            if (LoginAssertConditions(false, RDMOLoginDialogSource.OnlineBackup) == false)
            {
                return RDMODeleteResult.Error;
            }

            return WebProxy.DeleteBackup(dataSourceName).Result.ToRDMODeleteResult();
        }

        /// <summary>
        /// Deletes the backup history.
        /// </summary>
        /// <param name="dataSourceName">Name of the data source.</param>
        /// <param name="selectedId">The selected identifier.</param>
        /// <returns></returns>
        public static RDMODeleteResult DeleteBackupHistory(string dataSourceName, int selectedId)
        {
            // Same pattern as DeleteBackup; selectedId picks one history entry of the named
            // backup.
            if (LoginAssertConditions(false, RDMOLoginDialogSource.OnlineBackup) == false)
            {
                return RDMODeleteResult.Error;
            }

            return WebProxy.DeleteBackupHistory(dataSourceName, selectedId).Result.ToRDMODeleteResult();
        }

        #region CustomInstaller

        public static RDMODeleteResult DeleteCustomInstaller(string customInstallerID)
        {
            // Uses the CustomInstaller dialog source for the login prompt, then maps the delete
            // result.
            if (LoginAssertConditions(false, RDMOLoginDialogSource.CustomInstaller) == false)
            {
                return RDMODeleteResult.Error;
            }

            return WebProxy.DeleteCustomInstaller(customInstallerID).Result.ToRDMODeleteResult();
        }

        #endregion

        /// <summary>
        /// Deletes the user license.
        /// </summary>
        /// <param name="userLicenseID">The user license identifier.</param>
        /// <returns></returns>
        public static RDMODeleteResult DeleteUserLicense(string userLicenseID)
        {
            // Uses the UserLicense dialog source, then maps the server result to RDMODeleteResult.
            if (LoginAssertConditions(false, RDMOLoginDialogSource.UserLicense) == false)
            {
                return RDMODeleteResult.Error;
            }

            return WebProxy.DeleteUserLicense(userLicenseID).Result.ToRDMODeleteResult();
        }

        /// <summary>
        /// generate attachment for ticket
        /// </summary>
        /// <param name="generateDataSource">Indicate if Datasource is generated</param>
        /// <param name="generateDiagnostic">Indicate if Diagnostic is generated</param>
        /// <returns>List of RDMOEmailAttachment</returns>
        public static List<RDMOEmailAttachment> GenerateTicketAttachments(bool generateDataSource, bool generateDiagnostic)
        {
            // The list is built step by step, so an exception partway still returns the
            // attachments added before it. Example: the data source export succeeds and the
            // diagnostic report throws, which gives a one-item list.
            var attachments = new List<RDMOEmailAttachment>();
            try
            {
                if (generateDataSource)
                {
                    // Exports the currently open data source's configuration; an empty export adds
                    // no attachment.
                    var dataSourceContent = DataSourceInformationManager.Export(ConnectionManager.DataSource);
                    if (!string.IsNullOrEmpty(dataSourceContent))
                    {
                        var attachmentFile = StringUtils.ToBytes(dataSourceContent);
                        attachments.Add(new RDMOEmailAttachment() { Name = @"cloud_datasource_configuration.xml", Bytes = attachmentFile });
                    }
                }
                if (generateDiagnostic)
                {
                    // The diagnostic report is a string turned into bytes; an empty report is
                    // skipped like the export above.
                    var diagnosticFile = Kernel.DiagnosticService.CreateDiagnosticReport();
                    if (!string.IsNullOrEmpty(diagnosticFile))
                    {
                        var attachmentFile = StringUtils.ToBytes(diagnosticFile);
                        attachments.Add(new RDMOEmailAttachment() { Name = @"Rdm_diagnostic.txt", Bytes = attachmentFile });
                    }
                }
            }
            catch (Exception Ex)
            {
                LogManager.LogSilentError(Ex);
            }
            return attachments;

        }

        public static RDMOAccountInfo GetAccountInfo()
        {
            // Unlike most calls here, this does not assert a login first and calls the client
            // directly.
            return WebProxy.GetAccountInfo().ToEntities();
        }


        /// <summary>
        /// Gets the backup data sources.
        /// </summary>
        /// <returns>List of data source names.</returns>
        public static string[] GetBackupDataSources()
        {
            // Returns null rather than an empty array when login fails, so callers must check for
            // null.
            if (LoginAssertConditions(false, RDMOLoginDialogSource.OnlineBackup) == false)
            {
                return null;
            }

            return WebProxy.GetBackupDataSources();
        }

        /// <summary>
        /// Gets the backup history.
        /// </summary>
        /// <param name="dataSourceName">Name of the data source.</param>
        /// <returns></returns>
        public static RDMOBackupHistory[] GetBackupHistory(string dataSourceName)
        {
            if (LoginAssertConditions(false, RDMOLoginDialogSource.OnlineBackup) == false)
            {
                // On login failure this returns an empty array, so callers can enumerate the
                // result without a null check.
                return new RDMOBackupHistory[] { };
            }

            return WebProxy.GetBackupHistory(dataSourceName);
        }

        #region CustomInstallers

        /// <summary>
        /// Get all Custom Installers
        /// </summary>
        /// <returns>List of RDMOCustomInstaller</returns>
        public static RDMOCustomInstaller[] GetCustomInstallers(bool isPvm)
        {
            //Verify if the user is logged
            if (LoginAssertConditions(false, RDMOLoginDialogSource.CustomInstaller) == false)
            {
                // Returns null on login failure, while GetCustomInstallerTemplates returns an
                // empty array in the same case.
                return null;
            }

            // isPvm picks the Pvm variant of the server call; the login check is the same for
            // both.
            if (isPvm)
            {
                return WebProxy.GetCustomInstallersPvm();
            }
            else
            {
                return WebProxy.GetCustomInstallers();
            }
        }

        public static RDMOCustomInstallerTemplate[] GetCustomInstallerTemplates(bool isPvm)
        {
            //Verify if the user is logged
            if (LoginAssertConditions(false, RDMOLoginDialogSource.CustomInstaller) == false)
            {
                // Empty array on login failure, so the caller can bind the result directly.
                return new RDMOCustomInstallerTemplate[] { };
            }

            if (isPvm)
            {
                return WebProxy.GetCustomInstallerTemplatesPvm();
            }
            else
            {
                return WebProxy.GetCustomInstallerTemplates();
            }
        }

        #endregion

        /// <summary>
        /// Gets the user licenses.
        /// </summary>
        /// <returns>List of RDMO user licenses.</returns>
        public static RDMOUserLicense[] GetUserLicenses()
        {
            if (LoginAssertConditions(false, RDMOLoginDialogSource.UserLicense) == false)
            {
                // Empty array on login failure. ApplyUserLicense relies on this, since its loop
                // then finds nothing and shows the "not found" message.
                return new RDMOUserLicense[] { };
            }

            return WebProxy.GetUserLicenses();
        }

        /// <summary>
        /// Import online data source configuration from RDMO.
        /// </summary>
        /// <param name="askConfirmation">Display confirmation message or not.</param>
        /// <param name="silent">Don't show error messages if silent is true.</param>
        public static void ImportDataSources(bool askConfirmation, bool silent)
        {
            // When not logged in, a silent import gives up without prompting. A non-silent one
            // tries a non-forced login, which may show the login dialog.
            if (!IsLogged)
            {
                if (silent == true)
                {
                    return;
                }

                if (Login(false, false, RDMOLoginDialogSource.UserLicense) == false)
                {
                    return;
                }
            }

            // Only enabled server data sources missing from the local list come back, filtered by
            // edition.
            var dataSources = GetDataSourcesNotAlreadyImported();
            if (dataSources.Count > 0)
            {
                // A confirmation prompt is shown only when it is asked for and the call is not
                // silent; declining leaves the options untouched.
                if ((silent == false) && (askConfirmation == true))
                {
                    if (UIService.ShowConfirmationMessage(Properties.MsgResources.DoYouWantToImportTheNewRemoteDesktopManagerOnlineDataSourceConfiguration, true) == false)
                    {
                        return;
                    }
                }
                // New entries are appended and the options saved at once, so the import survives a
                // restart.
                OptionManager.Options.DataSourceList.AddRange(dataSources.ToArray());
                OptionManager.SaveOptions(false);
                if (silent == false)
                {
                    UIService.ShowMessage(string.Format(Properties.MsgResources.ImportedXNewDataSources, dataSources.Count));
                }
            }
            else
            {
                // The "nothing found" notice is shown only for an explicit, non-silent import, so
                // automatic imports that ask for confirmation stay quiet when there is nothing
                // new.
                if ((askConfirmation == false) && (silent == false))
                {
                    UIService.ShowMessage(Properties.MsgResources.NoDataSourceConfigurationFoundToImport);
                }
            }
        }

        public static bool Login(bool force, bool silent = false, RDMOLoginDialogSource dialogSource = RDMOLoginDialogSource.UserLicense)
        {
            // An active session is reused even when force is true, so no server call or dialog
            // happens.
            if (IsLogged == true)
            {
                return true;
            }
            // Cleared first so a failed or cancelled attempt leaves no stale subscription data
            // behind.
            _RDMOLoginInfo = null;
            // Starting credentials come from the options; a cached secure password from this run
            // overrides the stored one.
            string password = OptionManager.Options.RDMOPassword;
            string username = OptionManager.Options.RDMOUserName;

            if (!RDMOPassword.IsNullOrEmpty())
                password = RDMOPassword.FromSecureString();

            // A dialog is needed when a fresh login is forced or no password is known from either
            // source.
            if (force || string.IsNullOrEmpty(password))
            {

                // When not forced, the cached secure password is used instead of prompting.
                if (!force && !RDMOPassword.IsNullOrEmpty())
                {
                    password = RDMOPassword.FromSecureString();
                }
                else
                {
                    bool cancel = false;
                    // The dialog is prefilled with the stored user name and an empty password.
                    IRDMOLoginResult loginForm = UIService.ShowRDMOLogin(OptionManager.Options.RDMOUserName, string.Empty, true);
                    if (loginForm.Canceled)
                    {
                        cancel = true;
                    }
                    else
                    {
                        // The typed email becomes both the login name and the stored RDMOUserName,
                        // and the automatic sign-in choice is stored for the success branch below.
                        username = loginForm.Email;
                        password = loginForm.Password;
                        OptionManager.Options.RDMOUserName = loginForm.Email;
                        OptionManager.Options.RDMOAutomaticSignIn = loginForm.AutomaticSignIn;
                    }

                    // Cancelling returns false without changing the flag or any stored
                    // credentials.
                    if (cancel)
                    {
                        return false;
                    }
                }
            }

            if (silent)
                _RDMOLoginInfo = WebProxy.Login(username, password);
            else
                _RDMOLoginInfo = WebProxy.Login(username, password);

            // ProcessMessages gets the reply before the null check, so it can receive null.
            ProcessMessages(_RDMOLoginInfo);

            // A null reply fails the login without clearing the cached password or showing an
            // error.
            if (_RDMOLoginInfo == null)
            {
                return false;
            }

            RDMOLoginResult result = _RDMOLoginInfo.Result;
            // Only Success counts; any other result value goes to the failure branch.
            if (result == RDMOLoginResult.Success)
            {
                IsLogged = true;
                // The secure copy lets later Login calls and LoggedPassword reuse the password
                // without the options.
                RDMOPassword = StringUtils.ToSecureString(password);

                // The plain password is kept in the options only when automatic sign-in is on;
                // otherwise it is blanked. Without automatic sign-in, a later session has no
                // stored password and must prompt, while the current run can still reuse the
                // secure copy.
                if (OptionManager.Options.RDMOAutomaticSignIn == true)
                {
                    OptionManager.Options.RDMOPassword = password;
                }
                else
                {
                    OptionManager.Options.RDMOPassword = string.Empty;
                }

                // Hands the successful login info to the web client for the requests that follow.
                WebProxy.PersistHeader(_RDMOLoginInfo);

                return true;
            }
            else
            {
                // Every copy of the password is dropped, so the next Login finds none and shows
                // the dialog.
                IsLogged = false;
                RDMOPassword = null;
                OptionManager.Options.RDMOPassword = null;

                // The error box appears only once the main form exists and the call is not silent;
                // the debug log entry is written in every failure case.
                if (UIService.MainFormCreated == true && !silent)
                    UIService.ShowErrorMessage(Properties.MsgResources.InvalidUserNameOrPasswordPleaseVerifyYourCredentials);

                LogManager.LogDebug(Properties.MsgResources.InvalidUserNameOrPasswordPleaseVerifyYourCredentials);
            }

            return false;
        }


        /// <summary>
        /// Logs the RDMO user off.
        /// </summary>
        /// <param name="reset">Reset password or not. If reset is false, the RDMO password will be kept.</param>
        public static void Logoff(bool reset)
        {
            // The flag is cleared and the client reset only if it was already created. The secure
            // password survives unless reset is true, so a later non-forced Login can sign in
            // again without a dialog.
            IsLogged = false;
            _RDMOWebClient?.ResetWebClient();

            if (reset)
            {
                RDMOPassword = null;
            }
        }

        /// <summary>
        /// Opens the RDMO ticket.
        /// </summary>
        /// <param name="subject">Subject.</param>
        /// <param name="window">Calling window.</param>
        /// <returns></returns>
        public static bool OpenTicket(string subject, IWindow window = null)
        {
            return false;
        }

        public static void ProcessMessages(RDMOLoginInfo rdmoLoginInfo)
        {

        }


        /// <summary>
        /// Restores the specified data source.
        /// </summary>
        /// <param name="dataSourceName">Name of the data source.</param>
        /// <param name="historyId">The history identifier.</param>
        /// <returns>
        /// Connections
        /// </returns>
        public static Connection[] Restore(string dataSourceName, int historyId)
        {
            // Returns null on login failure, before any download.
            if (LoginAssertConditions(false, RDMOLoginDialogSource.OnlineBackup) == false)
            {
                return null;
            }

            // Downloaded bytes are decrypted and decompressed by DecryptConnections, then
            // deserialized. The as cast gives null if the payload is not a Connection array.
            return SerializationManager.LoadObjectFromBytes(DecryptConnections(WebProxy.RestoreBackupHistory(dataSourceName, historyId)),
                typeof(Connection[])) as Connection[];
        }

        /// <summary>
        /// Saves the account information.
        /// </summary>
        /// <param name="newAccountInfo">New account information.</param>
        /// <returns>Save result.</returns>
        public static RDMOSaveAccountResult SaveAccountInfo(RDMOSaveAccountInfo newAccountInfo)
        {
            // A null request is rejected locally without contacting the server or asserting a
            // login.
            if (newAccountInfo == null)
                return RDMOSaveAccountResult.Error;

            // Only SaveResult.Success maps to Success; every other server result becomes Error.
            var result = WebProxy.SaveAccount(newAccountInfo).Result;
            if (result == SaveResult.Success)
            {
                return RDMOSaveAccountResult.Success;
            }

            return RDMOSaveAccountResult.Error;
        }

        /// <summary>
        /// Saves the backup history note.
        /// </summary>
        /// <param name="dataSourceName">Name of the data source.</param>
        /// <param name="selectedId">The selected identifier.</param>
        /// <param name="note">The note.</param>
        /// <returns></returns>
        public static RDMOSaveBackupResult SaveBackupHistoryNote(string dataSourceName, int selectedId, string note)
        {
            // Login check with the OnlineBackup dialog source; the server result is returned
            // unchanged.
            if (LoginAssertConditions(false, RDMOLoginDialogSource.OnlineBackup) == false)
            {
                return RDMOSaveBackupResult.Error;
            }

            return WebProxy.SaveBackupHistoryNote(dataSourceName, selectedId, note);
        }

        /// <summary>
        /// Saves the user license.
        /// </summary>
        /// <param name="rdmoUserLicense">The RDMO user license.</param>
        /// <returns></returns>
        public static RDMOSaveResult SaveUserLicense(RDMOUserLicense rdmoUserLicense)
        {
            // Login check, then the server's save result is converted through ToRDMO.
            if (LoginAssertConditions(false, RDMOLoginDialogSource.UserLicense) == false)
            {
                return RDMOSaveResult.Error;
            }

            return WebProxy.SaveUserLicense(rdmoUserLicense).Result.ToRDMO();
        }

        /// <summary>
        /// Sends the registration to Daldevel.
        /// </summary>
        /// <remarks>Used for the enterprise registration.</remarks>
        public static ValidateLicenseOnlineResult SendRegistrationEnterprise(RDMOCreateAccountInfo accountInfo, string serial)
        {
            try
            {
                // Timestamp made of year-month-day, then hour, minute and second joined by
                // underscores, five fraction digits and the UTC offset. The hh specifier gives a
                // 12-hour clock.
                string dateTimeString = DateTime.Now.ToString(@"yyyy-MM-dd_hh\_mm\_ss\_fffffzzz");
                // In every case trial is sent as "false" and demo as "0"; the IsVault branches
                // assign the same values.
                string trial = @"false";
                if (Kernel.ApplicationService.IsVault)
                {
                    trial = "false";
                }
                string demo = @"0";
                if (Kernel.ApplicationService.IsVault)
                {
                    demo = "0";
                }

                string allowHighEnddProductNotificatiosn = null;
                bool? optin = null;

                // Inverted since "list=false" should be opt-in.
                if (accountInfo.Newsletter)
                {
                    allowHighEnddProductNotificatiosn = dateTimeString;
                    optin = false;
                }
                else
                {
                    optin = true;
                }

                // Each user-supplied field goes through ConvertToUriSafeStringOrEmpty, so null
                // becomes empty and "A&B Co" becomes "A%26B%20Co". The serial is sent as
                // keyvalues1, and the machine UUID is inserted without escaping.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create($"https://registration.example/register/uuid2017.aspx"
                    + $"?softwarename={trial}"
                    + $"&remotedebug={demo}"
                    + $"&model={ConvertToUriSafeStringOrEmpty(accountInfo.Email)}"
                    + $"&comp={ConvertToUriSafeStringOrEmpty(accountInfo.CompanyName)}"
                    + $"&SaleForceFirstName={ConvertToUriSafeStringOrEmpty(accountInfo.FirstName)}"
                    + $"&SaleForceLastName={ConvertToUriSafeStringOrEmpty(accountInfo.LastName)}"
                    + $"&SaleForceStreet={ConvertToUriSafeStringOrEmpty(accountInfo.Address)}"
                    + $"&SaleForceCountryCode={ConvertToUriSafeStringOrEmpty(accountInfo.CountryCode)}"
                    + $"&SaleForceCountryName={ConvertToUriSafeStringOrEmpty(accountInfo.CountryName)}"
                    + $"&NextDaldevelHighEndProductNotification={allowHighEnddProductNotificatiosn}"
                    + $"&optin={optin}"
                    + $"&keyvalues1={ConvertToUriSafeStringOrEmpty(serial)}"
                    + $"&MachineUid={OptionManager.OptionExtension.UUID}");
                // Each request opens its own connection rather than keeping it alive for reuse.
                request.KeepAlive = false;

                using (HttpWebResponse result = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = result.GetResponseStream())
                    {
                        if (stream != null)
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                string webResult = reader.ReadToEnd();

                                // The body must match exactly. "code=0" marks the machine UUID as
                                // registered and succeeds, "code=1" and "code=-1" map to their
                                // failures, and any other text or a null stream falls through to
                                // Error.
                                switch (webResult)
                                {
                                    case @"code=0":
                                        OptionManager.OptionExtension.UUIDRegistered = true;
                                        return ValidateLicenseOnlineResult.Success;
                                    case @"code=1":
                                        return ValidateLicenseOnlineResult.ValidationFailed;
                                    case @"code=-1":
                                        return ValidateLicenseOnlineResult.InvalidFormat;
                                }
                            }
                        }
                        return ValidateLicenseOnlineResult.Error;
                    }
                }
            }
            catch (Exception Ex)
            {
                // Network failures and HTTP error statuses, which GetResponse raises as
                // exceptions, are logged silently and reported as Error.
                LogManager.LogSilentError(Ex);
                return ValidateLicenseOnlineResult.Error;
            }
        }

        /// <summary>
        /// Sends the standard registration.
        /// </summary>
        /// <param name="accountInfo">Account informations</param>
        public static void SendRegistrationStandard(RDMOCreateAccountInfo accountInfo)
        {
            try
            {
                // Same timestamp format as the enterprise registration.
                string dateTimeString = DateTime.Now.ToString(@"yyyy-MM-dd_hh\_mm\_ss\_fffffzzz");
                string trial = @"false";

                // Unlike the enterprise path, vault builds send trial=true here.
                if (Kernel.ApplicationService.IsVault)
                    trial = "true";

                string allowHighEnddProductNotificatiosn = null;
                bool? optin = null;

                // Inverted since "list=false" should be opt-in.
                if (accountInfo.Newsletter)
                {
                    // Same inverted newsletter mapping as the enterprise registration: opting in
                    // sends optin=False plus the timestamp.
                    allowHighEnddProductNotificatiosn = dateTimeString;
                    optin = false;
                }
                else
                {
                    optin = true;
                }

                // Differs from the enterprise request: it adds company size and market and leaves
                // out the remote debug flag and serial. The reply is checked by
                // ValidateLicenseFromWeb, which accepts only "code=0".
                bool success = ValidateLicenseFromWeb($"https://registration.example/register/uuid2017.aspx"
                    + $"?softwarename={trial}"
                    + $"&model={ConvertToUriSafeStringOrEmpty(accountInfo.Email)}"
                    + $"&comp={ConvertToUriSafeStringOrEmpty(accountInfo.CompanyName)}"
                    + $"&SaleForceFirstName={ConvertToUriSafeStringOrEmpty(accountInfo.FirstName)}"
                    + $"&SaleForceLastName={ConvertToUriSafeStringOrEmpty(accountInfo.LastName)}"
                    + $"&SaleForceStreet={ConvertToUriSafeStringOrEmpty(accountInfo.Address)}"
                    + $"&SaleForceCompanySize={ConvertToUriSafeStringOrEmpty(accountInfo.CompanySize)}"
                    + $"&SaleForceMarket={ConvertToUriSafeStringOrEmpty(accountInfo.Market)}"
                    + $"&SaleForceCountryCode={ConvertToUriSafeStringOrEmpty(accountInfo.CountryCode)}"
                    + $"&SaleForceCountryName={ConvertToUriSafeStringOrEmpty(accountInfo.CountryName)}"
                    + $"&NextDaldevelHighEndProductNotification={allowHighEnddProductNotificatiosn}"
                    + $"&optin={optin}"
                    + $"&MachineUid={OptionManager.OptionExtension.UUID}");

                // A rejected or failed registration is only logged.
                if(!success)
                    LogManager.LogSilentError(Properties.MsgResources.UnableToRegisterStandardEdition);

                // UUIDRegistered is set whether or not the server answered "code=0".
                OptionManager.OptionExtension.UUIDRegistered = true;
            }
            catch (Exception Ex)
            {
                // Only exceptions thrown outside ValidateLicenseFromWeb's own try land here, such
                // as from WebRequest.Create. They skip setting the flag and are logged at debug
                // level.
                LogManager.LogDebug(Ex);
            }
        }

        /// <summary>
        /// Send trial empty registration (to create a MachineUid)
        /// </summary>
        public static void SendRegistrationTrial()
        {
            try
            {
                string dateTimeString = DateTime.Now.ToString(@"yyyy-MM-dd_hh\_mm\_ss\_fffffzzz");
                // The software name marks an evaluation build, with a separate name for vault
                // builds.
                string trial = @"MU_EVALUATION";
                if (Kernel.ApplicationService.IsVault)
                {
                    trial = "MU_EVALUATION_VAULT";
                }

                // Fixed placeholder values ("none" and empty key values) go with the raw timestamp
                // and machine UUID. Only the UUID carries information about this install.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create($"https://registration.example/register/uuid.aspx" +
                                                                               $"?version=0" +
                                                                               $"&remotedebug=1" +
                                                                               $"&time={dateTimeString}" +
                                                                               $"&softwarename={trial}" +
                                                                               $"&comp=none" +
                                                                               $"&model=none" +
                                                                               $"&keyvalues1=" +
                                                                               $"&keyvalues2=" +
                                                                               $"&keyvalues3=" +
                                                                               $"&keyvalues4=" +
                                                                               $"&keyvalues5=" +
                                                                               $"&MachineUid={OptionManager.OptionExtension.UUID}");
                request.KeepAlive = false;

                using (HttpWebResponse result = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = result.GetResponseStream())
                    {
                        if (stream != null)
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                // The body is read and discarded; only the request completing
                                // matters.
                                reader.ReadToEnd();
                            }
                        }
                        // Set after any completed response. The catch below sets it too, so either
                        // path leaves the UUID marked as registered.
                        OptionManager.OptionExtension.UUIDRegistered = true;
                    }
                }
            }
            catch (Exception Ex)
            {
                // Failure also marks the UUID registered, and the exception is logged without a
                // message box.
                OptionManager.OptionExtension.UUIDRegistered = true;
                var logged = LogManager.LogSilentError(Ex);
            }
        }

        /// <summary>
        /// Sends the database schema to support.
        /// </summary>
        /// <param name="xml">Schema xml.</param>
        /// <param name="body">Message body shown in the send view.</param>
        /// <param name="window">Calling window.</param>
        /// <returns>true if the message was sent.</returns>
        public static bool SendSchemaMessage(string xml, string body = null, IWindow window = null)
        {
            // The marker text is stripped before formatting so it never reaches the message.
            xml = xml.Replace("SCHEMA_TEXT_TO_REMOVE", string.Empty);

            // The view is prefilled from the options; a null result means the user cancelled, so
            // nothing is saved or sent.
            EmailInfo emailInfo = CreateEmailInfo();
            emailInfo = UIService.ShowRDMOSendDBSchemaMessageView(emailInfo, body, window);
            if (emailInfo == null)
            {
                return false;
            }

            // The company and email the user typed are saved, so CreateEmailInfo prefills them
            // next time.
            OptionManager.Options.ErrorCompany = emailInfo.CompanyName;
            OptionManager.Options.ErrorEmail = emailInfo.Email;
            OptionManager.SaveOptions(false);

            string schema = xml;
            try
            {
                // Pretty-prints the schema when it parses as XML; on a parse failure the raw text
                // is kept.
                schema = XDocument.Parse(xml).ToString();
            }
            catch
            {
            }

            // The schema is HTML-escaped and put after a newline, then appended after the
            // environment lines by GetSupportDetails.
            schema = string.Format("{0}{1}", Environment.NewLine, StringUtils.StringToHtml(schema));
            string version = GetVersionInfo();
            string details = GetSupportDetails(schema);
            string subject = Kernel.ApplicationService.ApplicationName + " - Database schema";

            // The user's typed message is the body, and the schema travels inside details; no
            // attachments are sent.
            WebProxy.SendSupportMessage(emailInfo.CompanyName, emailInfo.Email, subject, emailInfo.Message, details, version, null);
            return true;
        }

        /// <summary>
        /// Sends a support message.
        /// </summary>
        /// <param name="subject">Subject.</param>
        /// <param name="message">Message.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="window">Calling window.</param>
        /// <returns>true if the message was sent.</returns>
        public static bool SendSupportMessage(string subject, string message, List<RDMOEmailAttachment> attachments = null, IWindow window = null)
        {
            // No dialog is shown here; contact details come straight from the options through
            // CreateEmailInfo.
            EmailInfo emailInfo = CreateEmailInfo();

            // Writing back can change the stored values: if ErrorEmail was empty, the registration
            // email chosen by CreateEmailInfo is saved as ErrorEmail.
            OptionManager.Options.ErrorCompany = emailInfo.CompanyName;
            OptionManager.Options.ErrorEmail = emailInfo.Email;
            OptionManager.SaveOptions(false);

            // The message is HTML-escaped and put after a newline before it goes into details.
            message = string.Format("{0}{1}", Environment.NewLine, StringUtils.StringToHtml(message));
            string version = GetVersionInfo();
            string details = GetSupportDetails(message);

            // An empty subject becomes "Support request", so the final subject reads "<application
            // name> - Support request".
            if (string.IsNullOrEmpty(subject))
            {
                subject = "Support request";
            }
            subject = Kernel.ApplicationService.ApplicationName + " - " + subject;

            // The caller's message goes inside details, and attachments are forwarded as given,
            // including null.
            WebProxy.SendSupportMessage(emailInfo.CompanyName, emailInfo.Email, subject, emailInfo.Message, details, version, attachments);
            return true;
        }

        private static bool ValidateLicenseFromWeb(string url)
        {
            // The request is created outside the try, so a malformed URL throws to the caller
            // instead of returning false.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.KeepAlive = false;

            try
            {
                using (HttpWebResponse result = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = result.GetResponseStream())
                    {
                        if (stream != null)
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                string webResult = reader.ReadToEnd();

                                // Only the exact body "code=0" counts as success; any other body
                                // or a null stream returns false.
                                if (webResult == @"code=0")
                                {
                                    return true;
                                }
                            }
                        }
                        return false;
                    }
                }
            }
            catch (Exception Ex)
            {
                // Network and HTTP status exceptions are logged silently and reported as false.
                LogManager.LogSilentError(Ex);
                return false;
            }
        }

        private static bool ApplyUserLicenseForFreePlan()
        {
            // Free plans still need a session; a failed or cancelled login returns false.
            if (!LoginAssertConditions(false, RDMOLoginDialogSource.UserLicense))
            {
                return false;
            }
            // The licenses are fetched but not inspected, so the call only confirms the server
            // answers.
            GetUserLicenses();

            // We apply the license for Free plan so it's good to go
            return true;
        }

        /// <summary>
        /// Shows the save result (if it is an error).
        /// </summary>
        /// <param name="result">Save result.</param>
        /// <param name="details">Details.</param>
        public static void ShowSaveResultError(SaveResult result, string details)
        {
            // Converts the web API result with ToRDMO and reuses the overload below.
            ShowSaveResultError(result.ToRDMO(), details);
        }

        /// <summary>
        /// Shows the save result (if it is an error).
        /// </summary>
        /// <param name="result">Save result.</param>
        /// <param name="details">Details.</param>
        public static void ShowSaveResultError(RDMOSaveResult result, string details)
        {
            // Only the listed failure values show a message; Success and any unlisted value show
            // nothing. Error is shown as an error with the details appended, and the others are
            // shown as warnings without details.
            switch (result)
            {
                case RDMOSaveResult.Error:
                    UIService.ShowErrorMessage(Properties.MsgResources.UnableToSaveEntry + Environment.NewLine + details);
                    break;
                case RDMOSaveResult.AccessDenied:
                    UIService.ShowWarningMessage(Properties.MsgResources.UnableToSaveAccessDenied);
                    break;
                case RDMOSaveResult.InvalidData:
                    UIService.ShowWarningMessage(Properties.MsgResources.UnableToSaveInvalidData);
                    break;
                case RDMOSaveResult.AlreadyExists:
                    UIService.ShowWarningMessage(Properties.MsgResources.UnableToSaveAlreadyExists);
                    break;
                case RDMOSaveResult.SessionMaximumReached:
                    UIService.ShowWarningMessage(Properties.MsgResources.UnableToAddTheSessionYouHaveReachedTheMaximumAllowedForYourSubscription);
                    break;
                case RDMOSaveResult.NotFound:
                    UIService.ShowWarningMessage(Properties.MsgResources.UnableToSaveNotFound);
                    break;
                case RDMOSaveResult.License_Expired:
                    UIService.ShowWarningMessage(Properties.MsgResources.UnableToSaveLicenseExpired);
                    break;
            }
        }

        /// <summary>
        /// Stars the backup history.
        /// </summary>
        /// <param name="dataSourceName">Name of the data source.</param>
        /// <param name="selectedId">The selected identifier.</param>
        /// <param name="star">if set to <c>true</c> [star].</param>
        /// <returns></returns>
        public static RDMOSaveBackupResult StarBackupHistory(string dataSourceName, int selectedId, bool star)
        {
            if (LoginAssertConditions(false, RDMOLoginDialogSource.OnlineBackup) == false)
            {
                return RDMOSaveBackupResult.Error;
            }

            // Login check, then the server's result is passed straight through.
            return WebProxy.StarBackupHistory(dataSourceName, selectedId, star);
        }

        /// <summary>
        /// Sync data sources.
        /// </summary>
        public static void SyncDataSources()
        {
            // The non-short-circuit | makes both steps run: with || a removal would skip adding
            // new sources. Options are saved once if either step changed the list.
            if (IncrementalLoading() == true | SyncToCloud() == true)
            {
                OptionManager.SaveOptions(false);
            }
        }

        #region Convert RDMO Api enums to RDMOManager enums

        /// <summary>
        /// Converts the RDMO web API subscription type to RDM enum subscription type.
        /// </summary>
        /// <param name="subscriptionType">Type of the subscription.</param>
        /// <returns></returns>
        public static RDMOSubscriptionType ToRDMOSubscriptionType(SubscriptionProductType subscriptionType)
        {
            // The API's Db product maps to Cloud, the two Server values match by name, and any
            // unlisted product maps to None.
            switch (subscriptionType)
            {
                case SubscriptionProductType.Db:
                    return RDMOSubscriptionType.Cloud;
                case SubscriptionProductType.Server:
                    return RDMOSubscriptionType.Server;
                case SubscriptionProductType.Pro:
                    return RDMOSubscriptionType.Pro;
                case SubscriptionProductType.Personal:
                    return RDMOSubscriptionType.Personal;
                default:
                    return RDMOSubscriptionType.None;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Logs in if the user is not logged yet.
        /// </summary>
        /// <param name="silent">Don't show error messages if silent is true.</param>
        /// <param name="dialogSource">Source of the login dialog.</param>
        /// <returns>true if the user is logged.</returns>
        private static bool LoginAssertConditions(bool silent, RDMOLoginDialogSource dialogSource)
        {
            // Login runs only when there is no session, always non-forced, with the caller's
            // silent flag and dialog source.
            if (!IsLogged)
            {
                if (!Login(false, silent, dialogSource))
                {
                    return false;
                }
            }

            return true;
        }

        private static BaseConnectionDataSource CreateDataSource(RDMODataSourceInfo cloudDataSource, string userName)
        {
            // The entry points at the current server URL for the given user. PromptForPassword is
            // true, so no password is stored in the entry itself.
            return new RDMOConnectionDataSource()
            {
                Server = Server,
                UserName = userName,
                DataSourceID = cloudDataSource.ID.ToString(),
                DataSourceName = cloudDataSource.Name,
                Name = $"{cloudDataSource.Name}",
                PromptForPassword = true,
                PromptForUserName = false
            };
        }

        private static bool ExistsInDataSourceList(RDMODataSourceInfo cloudDataSource)
        {
            // An existing entry matches only if its user name, server URL and data source ID are
            // all the same, so the same cloud source can still be imported for another user or
            // server.
            foreach (BaseConnectionDataSource dataSource in OptionManager.Options.DataSources)
            {
                RDMOConnectionDataSource rdmoDs = dataSource as RDMOConnectionDataSource;
                if (rdmoDs != null)
                {
                    if (rdmoDs.UserName == LoggedUserName)
                    {
                        if (rdmoDs.Server == Server)
                        {
                            // IDs are compared in upper case, so "ab12" and "AB12" match; this
                            // agrees with IsDatasourceExist's case-insensitive check.
                            if (rdmoDs.DataSourceID.ToUpper() == cloudDataSource.ID.ToString().ToUpper())
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        private static Stream EncryptConnections(Stream stream)
        {
            // Compresses before encrypting and disposes the compressed stream afterwards. The
            // caller owns and disposes the returned encrypted stream.
            using (Stream ms = StreamUtils.GetCompressedGZipStream(stream))
            {
                return EncryptionManager.EncryptBasic(ms, GetKey());
            }
        }

        private static string GetKey()
        {
            // EncryptConnections and DecryptConnections both take their key from here, so changing
            // the value makes existing backups undecryptable by Restore.
            return "BACKUP_ENCRYPTION_KEY_PLACEHOLDER";
        }

        private static EmailInfo CreateEmailInfo()
        {
            // Email falls back from ErrorEmail to RegistrationEmail, then to
            // StandardRegistrationEmail when both are empty.
            EmailInfo emailInfo = new EmailInfo();
            emailInfo.CompanyName = OptionManager.Options.ErrorCompany;
            emailInfo.Email = OptionManager.Options.ErrorEmail;

            if (string.IsNullOrEmpty(OptionManager.Options.ErrorEmail))
            {
                if (string.IsNullOrEmpty(OptionManager.Options.RegistrationEmail))
                {
                    emailInfo.Email = OptionManager.Options.StandardRegistrationEmail;
                }
                else
                {
                    emailInfo.Email = OptionManager.Options.RegistrationEmail;
                }
            }

            // The name falls back from ErrorName to RegistrationName when empty.
            emailInfo.Name = OptionManager.Options.ErrorName;
            if (string.IsNullOrEmpty(OptionManager.Options.ErrorName))
            {
                emailInfo.Name = OptionManager.Options.RegistrationName;
            }

            return emailInfo;
        }

        private static string GetVersionInfo()
        {
            // A leading space is added only when the architecture text is present. For example
            // "x64" gives "... Version: <version> x64", and an empty value adds nothing after the
            // version.
            string architecture = SystemManager.RunningArchitectureBit;
            if (!string.IsNullOrEmpty(architecture))
            {
                architecture = " " + architecture;
            }

            // EditionKeyValues is trimmed, so the free edition's empty value leaves just the
            // application name and a space before the newline.
            return Kernel.ApplicationService.ApplicationName + " " + EditionKeyValues.Trim() + Environment.NewLine + "Version: " + SystemManager.AssemblyVersion + architecture;
        }

        private static string GetSupportDetails(string message)
        {
            // Details are built in a fixed order. Data source type and architecture appear only
            // when present, culture and OS always, and the message last after an extra newline.
            string details = string.Empty;
            if (Kernel.ConnectionService.DataSource != null)
            {
                details = "Data source: " + Kernel.ConnectionService.DataSource.DataSourceType.ToString() + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(SystemManager.RunningArchitectureBit))
            {
                details += "Architecture: " + SystemManager.RunningArchitectureBit + Environment.NewLine;
            }

            details += "Culture: " + Thread.CurrentThread.CurrentCulture.Name + Environment.NewLine + "OS: " + SystemUtils.OSInfo;

            if (!string.IsNullOrEmpty(message))
            {
                details = string.Format("{0}{1}{2}", details, Environment.NewLine, message);
            }

            return details;
        }

        /// <summary>
        /// Gets the online data source configurations that haven't been imported.
        /// </summary>
        /// <returns>The new data sources.</returns>
        private static List<BaseConnectionDataSource> GetDataSourcesNotAlreadyImported()
        {
            // Fetches the server's list with the logged-in credentials and builds a fresh list of
            // candidates; nothing is added to the options here.
            RDMODataSourceInfo[] xDatasources = WebProxy.GetDataSources(LoggedUserName, LoggedPassword);
            List<BaseConnectionDataSource> newDataSources = new List<BaseConnectionDataSource>();

            // For each cloud data source returned by the RDMO API
            foreach (RDMODataSourceInfo cloudDataSource in xDatasources)
            {
                // Check if a cloud data source for the current user and this data source id already exists
                if (!ExistsInDataSourceList(cloudDataSource) && cloudDataSource.IsEnabled)
                {
                    // The free edition imports only Server or Db subscriptions; other types are
                    // silently skipped.
                    if (Kernel.RegistrationService.IsFreeEdition)
                    {
                        if (!Array.Exists(databaseSubscriptions, subscription => subscription == cloudDataSource.SubscriptionType))
                            continue;
                    }

                    BaseConnectionDataSource dataSourceInfo = CreateDataSource(cloudDataSource, LoggedUserName);
                    // CreateDataSource always builds an RDMOConnectionDataSource, so this cast
                    // succeeds and the subscription type is always set.
                    RDMOConnectionDataSource rdmoDataSource = dataSourceInfo as RDMOConnectionDataSource;
                    if (rdmoDataSource != null)
                    {
                        rdmoDataSource.SubscriptionType = ToRDMOSubscriptionType(cloudDataSource.SubscriptionType);
                    }
                    newDataSources.Add(dataSourceInfo);
                    LogManager.LogInfo(@"GetDataSourcesNotAlreadyImported : Add new cloud DS " + cloudDataSource.Name);
                }
            }
            return newDataSources;
        }

        /// <summary>
        /// Remove not updated data source in the list
        /// </summary>
        /// <returns></returns>
        private static bool IncrementalLoading()
        {
            // Without a session there are no credentials to query with, so nothing is removed.
            if (IsLogged == false)
                return false;

            RDMODataSourceInfo[] xDatasources = RDMOManager.WebProxy.GetDataSources(RDMOManager.LoggedUserName, LoggedPassword);

            // Create a list of data source to removes
            List<RDMOConnectionDataSource> dataSourceToRemoveList = new List<RDMOConnectionDataSource>();

            //For each data source I have in the list ( that belong to the currently logged user )
            foreach (var item in OptionManager.Options.DataSourceList)
            {
                //Verify if it's a RDMO ( cloud ) data source
                RDMOConnectionDataSource dataSource = item as RDMOConnectionDataSource;
                // Only cloud entries are checked; other data source types are never removed here.
                if (dataSource != null)
                {
                    //Verify that belongs to current user
                    if (dataSource.UserName != LoggedUserName)
                        continue;

                    //if datasource not on server anymore, remove it from list
                    if (!IsDatasourceExist(dataSource, xDatasources))
                    {
                        dataSourceToRemoveList.Add(dataSource);
                    }
                }
            }

            // Returning false when nothing changed lets SyncDataSources skip the save.
            if (dataSourceToRemoveList.Count <= 0)
                return false;

            // Remove the data sources from the DataSourceList
            foreach (var item in dataSourceToRemoveList)
            {
                var removeResult = OptionManager.Options.DataSourceList.Remove(item);
                LogManager.LogInfo(@"IncrementalLoading : Removed cloud DS " + item.Name);
            }

            return true;
        }

        /// <summary>
        /// Add new data source for the cloud data source of current user
        /// </summary>
        /// <returns></returns>
        private static bool SyncToCloud()
        {
            // Without a session nothing is fetched or added.
            if (IsLogged == false)
                return false;

            var dsNew = GetDataSourcesNotAlreadyImported();
            if (dsNew.Count > 0)
            {
                // New entries are appended but not saved here; SyncDataSources saves once for both
                // sync steps.
                OptionManager.Options.DataSourceList.AddRange(dsNew.ToArray());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Verify if current datasource exist in cloud instance
        /// </summary>
        private static bool IsDatasourceExist(RDMOConnectionDataSource ds, RDMODataSourceInfo[] dsArr)
        {
            // A null server list counts as "not found" for every entry.
            if (dsArr == null)
            {
                return false;
            }

            foreach (var item in dsArr)
            {
                // Case-insensitive ID match against the server's IDs, consistent with
                // ExistsInDataSourceList.
                if (string.Equals(item.ID.ToString(), ds.DataSourceID, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        private static string ConvertToUriSafeStringOrEmpty(string oldString)
        {
            // Null and empty both become empty; anything else is percent-encoded, e.g. "a b@c"
            // becomes "a%20b%40c".
            if (string.IsNullOrEmpty(oldString))
                return string.Empty;

            return Uri.EscapeDataString(oldString);
        }

        private static byte[] DecryptConnections(byte[] encryptedBytes)
        {
            // Null or empty input is returned unchanged, without decrypting or decompressing.
            if (ArrayUtils.IsNullOrEmpty(encryptedBytes))
                return encryptedBytes;

            // Uses the same key as EncryptConnections; a null result means the bytes could not be
            // decrypted.
            encryptedBytes = EncryptionManager.DecryptBasic(encryptedBytes, GetKey());

            if (encryptedBytes == null)
            {
                // The user sees an error and gets an empty array rather than null.
                UIService.ShowErrorMessage(Properties.MsgResources.UnableToDecryptTheData);
                return new byte[] { };
            }

            using (MemoryStream ms = new MemoryStream(encryptedBytes))
            {
                // Rewinds so decompression starts at the first byte of the decrypted data.
                ms.Position = 0;

                using (Stream uncompressedStream = StreamUtils.GetUncompressedGZipStream(ms))
                {
                    // Reads the whole decompressed stream into the bytes that Restore
                    // deserializes.
                    return StreamUtils.ToArray(uncompressedStream);
                }
            }
        }

        #endregion
    }
}
