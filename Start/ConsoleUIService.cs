using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// The user interface on the console: messages are written to the output, questions are answered from the input.
    /// </summary>
    public sealed class ConsoleUIService : IUIService
    {
        private readonly TextReader input;
        private readonly TextWriter output;
        private bool exitRequested;

        public ConsoleUIService(TextReader input, TextWriter output)
        {
            this.input = input;
            this.output = output;
        }

        public bool Initialized => true;

        /// <summary>
        /// Asks a question; the answer is the next line of the input, or null at the end of the input.
        /// </summary>
        public string Ask(string question)
        {
            output.WriteLine(question);
            return exitRequested ? null : input.ReadLine();
        }

        public bool ShowErrorMessage(string message, bool showDetails = false)
        {
            output.WriteLine("Error: " + message);
            return true;
        }

        public void ShowValidationMessage(string message)
        {
            output.WriteLine(message);
        }

        public void ShowWaitProgress(string message, Action action, Action completed = null)
        {
            output.WriteLine(message);
            action();
            completed?.Invoke();
        }

        /// <summary>
        /// Yes when the answer starts with y, no for any other answer or at the end of the input.
        /// </summary>
        public DialogResult ShowYesNoQuestionMessage(string message)
        {
            string answer = Ask(message + " [y/N]");
            return answer != null && answer.Trim().StartsWith("y", StringComparison.OrdinalIgnoreCase) ? DialogResult.Yes : DialogResult.No;
        }

        /// <summary>
        /// Yes or no by the answer's first letter; cancel for any other answer or at the end of the input.
        /// </summary>
        public DialogResult ShowYesNoCancelMessage(object owner, string message, string yesText, string noText)
        {
            string answer = Ask(string.Format("{0} [y: {1} / n: {2} / other: cancel]", message, yesText, noText))?.Trim();
            if (string.IsNullOrEmpty(answer))
            {
                return DialogResult.Cancel;
            }

            char first = char.ToLowerInvariant(answer[0]);
            return first == 'y' ? DialogResult.Yes : first == 'n' ? DialogResult.No : DialogResult.Cancel;
        }

        public void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        public IMainForm FrmMain => null;

        public void ShowMessage(string message)
        {
            output.WriteLine(message);
        }

        public void ShowWarningMessage(string message, bool showDetails = false)
        {
            output.WriteLine("Warning: " + message);
        }

        /// <summary>
        /// Yes by the answer's first letter; the default at the end of the input or for an empty answer.
        /// </summary>
        public bool ShowConfirmationMessage(string message, bool defaultYes)
        {
            string answer = Ask(message + (defaultYes ? " [Y/n]" : " [y/N]"))?.Trim();
            return string.IsNullOrEmpty(answer) ? defaultYes : answer.StartsWith("y", StringComparison.OrdinalIgnoreCase);
        }

        public bool ShowFeatureNotSupported(string message = null)
        {
            output.WriteLine("Not supported in this edition" + (string.IsNullOrEmpty(message) ? "." : ": " + message));
            return false;
        }

        public bool ShowExpiredSubscriptionMessage()
        {
            output.WriteLine("The subscription has expired.");
            return false;
        }

        /// <summary>
        /// Asks the user name, domain and password, one line each; cancelled at the end of the input.
        /// </summary>
        public UserLoginResult ShowUserLogin(string userName, string domain, string password)
        {
            string user = Ask(string.Format("User name [{0}]:", userName));
            if (user == null)
            {
                return new UserLoginResult { Cancel = true };
            }

            string dom = Ask(string.Format("Domain [{0}]:", domain));
            string pwd = Ask("Password:");
            return new UserLoginResult
            {
                UserName = user.Length == 0 ? userName : user,
                Domain = string.IsNullOrEmpty(dom) ? domain : dom,
                Password = pwd ?? password,
                Cancel = pwd == null
            };
        }

        /// <summary>
        /// Asks for a value until one passes the check; null at the end of the input.
        /// </summary>
        public string ShowTextFieldSheetAlert(string title, string text, Func<string, bool> validate, string placeholder, bool isPassword)
        {
            string value;
            while ((value = Ask(title)) != null && validate != null && !validate(value))
            {
            }

            return value;
        }

        /// <summary>
        /// Asks for the authenticator's code; canceled at the end of the input.
        /// </summary>
        public TwoFactorLoginResult ShowGoogleAuthenticatorLogin(string title)
        {
            string code = Ask(title + " code:");
            return new TwoFactorLoginResult { Key = code, Canceled = code == null };
        }

        /// <summary>
        /// Asks for the Yubikey's one-time password; canceled at the end of the input.
        /// </summary>
        public TwoFactorLoginResult ShowYubikeyLogin()
        {
            string code = Ask("Yubikey:");
            return new TwoFactorLoginResult { Key = code, Canceled = code == null };
        }

        public VaultLoginResult ShowLastPassLogin(string accountName)
        {
            return AskVaultPassword("LastPass", accountName);
        }

        public SelectVaultEntryResult ShowSelectLastPassEntry(CredentialsConnection credentials)
        {
            return AskVaultEntry("LastPass", credentials?.LastPassName);
        }

        public VaultLoginResult ShowPasswordBoxLogin(string accountName)
        {
            return AskVaultPassword("PasswordBox", accountName);
        }

        public SelectVaultEntryResult ShowSelectPasswordBoxEntry(CredentialsConnection credentials)
        {
            return AskVaultEntry("PasswordBox", credentials?.PasswordBoxName);
        }

        public SelectVaultEntryResult ShowSelectZohoVaultEntry(CredentialsConnection credentials)
        {
            return AskVaultEntry("Zoho Vault", credentials?.ZohoVaultName);
        }

        public SelectVaultEntryResult ShowSelectStickyPasswordEntry(CredentialsConnection credentials)
        {
            return AskVaultEntry("Sticky Password", credentials?.StickyPasswordName);
        }

        private VaultLoginResult AskVaultPassword(string vault, string accountName)
        {
            string password = Ask(string.Format("{0} password for {1}:", vault, accountName));
            return new VaultLoginResult { Passphrase = password, Canceled = password == null };
        }

        // The account that the credential entry names, else the one whose ID is typed.
        private SelectVaultEntryResult AskVaultEntry(string vault, string chosen)
        {
            string id = string.IsNullOrEmpty(chosen) ? Ask(vault + " entry ID:") : chosen;
            return new SelectVaultEntryResult { UuId = id, Canceled = string.IsNullOrEmpty(id) };
        }

        /// <summary>
        /// Lists the items numbered from 1 and returns the one whose number is answered, or null.
        /// </summary>
        public string ShowSelectFromStringList(string icon, string title, string[] items)
        {
            output.WriteLine(title);
            for (int i = 0; i < items.Length; i++)
            {
                output.WriteLine("{0}. {1}", i + 1, items[i]);
            }

            int index;
            return int.TryParse(input.ReadLine(), out index) && index >= 1 && index <= items.Length ? items[index - 1] : null;
        }

        public bool ShowConnectionAlreadyOpenedConfirmation(Connection connection, string userName, string openByUserName, string connectionUserName, string machineName, string openDate, string prompt, string promptHandler)
        {
            return ShowConfirmationMessage(string.Format("{0} is already opened by {1} on {2} since {3}. Open it anyway?", connection.Name, openByUserName, machineName, openDate), false);
        }

        /// <summary>
        /// Names the entry, then opens its session on the console as the phone's session screens do (for the kinds
        /// whose session library is in the build).
        /// </summary>
        public void ExecuteEntry(Connection connection, OpenConnectionMode mode)
        {
            output.WriteLine("Open {0} ({1}) {2}", connection.Name, connection.ConnectionType, connection.Host);
            new ConsoleSessionScreen(this, input, output).Open(connection);
        }

        public void LoadAllConnectionView(bool refresh)
        {
        }

        public void RefreshView(bool reload)
        {
        }

        /// <summary>
        /// Asks for the ID of the credential entry to use; none when the answer is not an ID or at the end of the input.
        /// </summary>
        public Business.Connection ShowSelectCredentialsFromList(string group, bool selectPersonal, bool isPrivateVault)
        {
            string answer = Ask(string.Format("Credential entry ID{0}:", string.IsNullOrEmpty(group) ? string.Empty : " (folder " + group + ")"));
            Guid id;
            return Guid.TryParse(answer?.Trim(), out id) ? new Business.Connection { ID = id } : null;
        }

        public SystemMessageResult ShowSystemMessage(string message)
        {
            return new SystemMessageResult { DontShowMessageAgain = ShowYesNoQuestionMessage(message + Environment.NewLine + "Don't show this message again?") == DialogResult.Yes };
        }

        public DialogResult ShowQuestionMessage(string message, string okText, string cancelText)
        {
            string answer = Ask(string.Format("{0} [y: {1} / other: {2}]", message, okText, cancelText))?.Trim();
            return answer != null && answer.StartsWith("y", StringComparison.OrdinalIgnoreCase) ? DialogResult.OK : DialogResult.Cancel;
        }

        /// <summary>
        /// The data source whose number (from 1) is the answer; none for any other answer.
        /// </summary>
        public BaseConnectionDataSource SelectDataSource()
        {
            var dataSources = OptionManager.Options.DataSources;
            for (int i = 0; i < dataSources.Length; i++)
            {
                output.WriteLine("{0}. {1}", i + 1, dataSources[i].Name);
            }

            int choice;
            return int.TryParse(Ask("Data source:"), out choice) && choice >= 1 && choice <= dataSources.Length ? dataSources[choice - 1] : null;
        }

        /// <summary>
        /// The authenticator key is the answer; none at an empty answer.
        /// </summary>
        public bool ConfigureGoogleAuthenticator(TwoFactorInfo twoFactorInfo)
        {
            string key = Ask("Authenticator key:")?.Trim();
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            twoFactorInfo.Key = key;
            twoFactorInfo.IsConfigured = true;
            return true;
        }

        public ViewMode ViewMode { get; set; }

        public bool MainFormCreated => false;

        public void RefreshNavigationToolbar()
        {
        }

        public void ShowRDMOExpiredSubscriptionMessage(string message)
        {
            output.WriteLine(message);
        }

        /// <summary>
        /// Asks for the online account's e-mail and password; the end of the input cancels.
        /// </summary>
        public IRDMOLoginResult ShowRDMOLogin(string email, string password, bool showAutomaticSignIn = false)
        {
            string mail = Ask(string.Format("E-mail [{0}]:", email));
            string pwd = mail == null ? null : Ask("Password:");
            return new RDMOLoginResultInfo
            {
                Email = string.IsNullOrEmpty(mail) ? email : mail,
                Password = pwd ?? password,
                Canceled = pwd == null
            };
        }

        public Business.Entities.EmailInfo ShowRDMOSendDBSchemaMessageView(Business.Entities.EmailInfo emailInfo, string body, IWindow window)
        {
            output.WriteLine(body);
            return emailInfo;
        }

        public void Invoke(Action action)
        {
            action();
        }

        public bool ShowErrorMessage(string message, Business.Entities.BaseResultEntity result, bool showDetails)
        {
            return ShowErrorMessage(result == null || string.IsNullOrEmpty(result.ErrorMessage) ? message : message + " " + result.ErrorMessage, showDetails);
        }

        /// <summary>
        /// Asks the user name and the password, one line each; cancelled at the end of the input.
        /// </summary>
        public IRDMSLoginResult ShowRDMSLogin(string userName, string password, bool promptForPassword, bool allowOffline)
        {
            string user = Ask(string.Format("User name [{0}]:", userName));
            string pwd = user == null ? null : Ask("Password:");
            if (pwd == null)
            {
                return new DialogAnswer { Canceled = true };
            }

            return new DialogAnswer { UserName = user.Length == 0 ? userName : user, Password = pwd };
        }

        /// <summary>
        /// The two-factor code is the answer; cancelled at an empty answer.
        /// </summary>
        public IRDMS2FLoginResult ShowRDMSTwoFactorLogin(TwoFactorInfo twoFactorInfo, bool allowOffline, bool required, bool firstAttempt)
        {
            string code = Ask(string.Format("{0} code:", twoFactorInfo?.AuthenticationType))?.Trim();
            return new DialogAnswer { Canceled = string.IsNullOrEmpty(code), ValidationCode = code };
        }

        public Business.Entities.DuoDevice SelectDuoDevice(Business.Entities.DuoDevice[] devices)
        {
            for (int i = 0; i < devices.Length; i++)
            {
                output.WriteLine("{0}. Duo device", i + 1);
            }

            int choice;
            return int.TryParse(Ask("Duo device:"), out choice) && choice >= 1 && choice <= devices.Length ? devices[choice - 1] : null;
        }

        /// <summary>
        /// The Duo passcode is the answer; cancelled at an empty answer.
        /// </summary>
        public IDuoAuthenticationResult ShowDuoAuthenticationLogin(Business.Entities.DuoDevice device, TwoFactorUsageMode mode, string userName, Func<Business.Entities.DuoCapability, string, string, Business.Entities.RDMSLoginInfo> login)
        {
            string passcode = Ask("Duo passcode:")?.Trim();
            return new DialogAnswer { Canceled = string.IsNullOrEmpty(passcode), Passcode = passcode };
        }

        public bool ConfigureGoogleAuthenticatorPreconfigured(TwoFactorInfo twoFactorInfo, string accountName)
        {
            return ConfigureTwoFactor(twoFactorInfo, accountName);
        }

        public bool ConfigureYubikeyPreconfigured(TwoFactorInfo twoFactorInfo)
        {
            return ConfigureTwoFactor(twoFactorInfo, twoFactorInfo.AccountName);
        }

        public bool ConfigureEmailAuthenticatorPreconfigured(TwoFactorInfo twoFactorInfo, string email, SecuritySubDataSource security, Guid userID)
        {
            return ConfigureTwoFactor(twoFactorInfo, email);
        }

        public bool ConfigureSmsPreconfigured(TwoFactorInfo twoFactorInfo, bool twilioActivated)
        {
            return ConfigureTwoFactor(twoFactorInfo, twoFactorInfo.AccountName);
        }

        public bool ConfigureAzureMFAPreconfigured(TwoFactorInfo twoFactorInfo)
        {
            return ConfigureTwoFactor(twoFactorInfo, twoFactorInfo.AccountName);
        }

        public bool ConfigureDuoPreconfigured(TwoFactorInfo twoFactorInfo, BaseConnectionDataSource dataSource, TwoFactorUsageMode mode, SecuritySubDataSource security)
        {
            return ConfigureTwoFactor(twoFactorInfo, twoFactorInfo.AccountName);
        }

        /// <summary>
        /// Configured when the answered code is the one the server sent (or, when none was sent, any code).
        /// </summary>
        private bool ConfigureTwoFactor(TwoFactorInfo twoFactorInfo, string accountName)
        {
            string code = Ask(string.Format("{0} code for {1}:", twoFactorInfo.AuthenticationType, accountName))?.Trim();
            twoFactorInfo.IsConfigured = !string.IsNullOrEmpty(code) && (string.IsNullOrEmpty(twoFactorInfo.ValidationCode) || code == twoFactorInfo.ValidationCode);
            return twoFactorInfo.IsConfigured;
        }

        /// <summary>
        /// The current password, then the new one twice; the change is made only when both new answers match.
        /// </summary>
        public bool ShowChangePassword(bool canCancel)
        {
            string oldPassword = Ask("Current password:");
            string password = Ask("New password:");
            if (string.IsNullOrEmpty(password) || password != Ask("Confirm the new password:"))
            {
                return false;
            }

            return SecurityManager.SecurityDataSource != null && SecurityManager.SecurityDataSource.ChangePassword(oldPassword, password);
        }

        public SelectRepositoryResult ShowSelectRepository(Business.Entities.RepositoryEntity[] repositories)
        {
            for (int i = 0; i < repositories.Length; i++)
            {
                output.WriteLine("{0}. {1}", i + 1, repositories[i].Name);
            }

            int choice;
            bool chosen = int.TryParse(Ask("Repository:"), out choice) && choice >= 1 && choice <= repositories.Length;
            return new SelectRepositoryResult { Canceled = !chosen, Repository = chosen ? repositories[choice - 1] : null };
        }

        /// <summary>
        /// The user name (when editable), domain and password are asked in turn; an empty password cancels.
        /// </summary>
        public ISQLServerLoginResult ShowSQLServerLogin(string userName, bool userNameEditable, string database, string domain, bool integratedSecurity)
        {
            output.WriteLine("SQL Server sign-in to {0}", database);
            if (userNameEditable || string.IsNullOrEmpty(userName))
            {
                userName = Ask("User name:");
            }

            if (integratedSecurity)
            {
                domain = Ask("Domain:");
            }

            string password = Ask("Password:");
            return new ConsoleSQLServerLoginResult(string.IsNullOrEmpty(password), userName, password, domain);
        }

        /// <summary>
        /// Retry at "r", work offline at "o" when allowed, otherwise cancel.
        /// </summary>
        public DialogResult ShowUnableToConnectToDataSource(BaseConnectionDataSource dataSource, string error, bool allowOffline)
        {
            output.WriteLine("Unable to connect to {0}: {1}", dataSource?.Name, error);
            string answer = Ask(allowOffline ? "Retry (r), offline (o) or cancel:" : "Retry (r) or cancel:");
            if (answer == "r")
            {
                return DialogResult.Retry;
            }

            return allowOffline && answer == "o" ? DialogResult.None : DialogResult.Cancel;
        }

        /// <summary>
        /// Lists the entries opened last time and asks whether to open them again.
        /// </summary>
        public ConnectionPlayList ShowLastOpenPlayList(Connection[] connections)
        {
            foreach (var connection in connections)
            {
                output.WriteLine("  {0}", connection.Name);
            }

            return ShowConfirmationMessage("Open the entries of last time again?", false) ? new ConnectionPlayList(string.Empty, connections) : null;
        }

        /// <summary>
        /// Shows the entry and asks whether it is saved as it stands.
        /// </summary>
        public IConnectionEditorResult ShowConnectionEditor(IConnectionEditorParameters parameters)
        {
            output.WriteLine("Edit {0} ({1})", parameters.Connection.Name, parameters.Connection.ConnectionType);
            return new ConnectionEditorResult { Edited = ShowConfirmationMessage("Save?", true) };
        }

        /// <summary>
        /// The credential type by its name; canceled on an empty or unknown answer.
        /// </summary>
        public SelectCredentialTypeResult SelectCredentialType()
        {
            string answer = Ask("Credential type:")?.Trim();
            CredentialResolverConnectionType type;
            bool known = Enum.TryParse(answer, true, out type);
            return new SelectCredentialTypeResult { Canceled = !known, CredentialType = type };
        }

        /// <summary>
        /// Lists the templates by number and reads the chosen numbers, separated by commas.
        /// </summary>
        public SelectTemplateResult ShowSelectTemplate(Connection[] templates, bool includeDefault = false, bool multiSelect = false)
        {
            templates = templates ?? TemplateManager.LocalTemplates.Concat(TemplateManager.SharedTemplates).ToArray();
            for (int i = 0; i < templates.Length; i++)
            {
                output.WriteLine("{0}. {1}", i + 1, templates[i].Name);
            }

            var chosen = (Ask(multiSelect ? "Templates:" : "Template:") ?? string.Empty).Split(',')
                .Select(a => int.TryParse(a.Trim(), out int n) && n >= 1 && n <= templates.Length ? templates[n - 1] : null)
                .Where(c => c != null).Take(multiSelect ? templates.Length : 1).ToArray();
            if (chosen.Length == 0)
            {
                return new SelectTemplateResult { Result = DialogResult.Cancel };
            }

            return new SelectTemplateResult { Result = DialogResult.OK, TemplateId = chosen[0].ID.ToString(), TemplateIds = chosen.Select(c => c.ID).ToArray() };
        }

        public bool ShowOKCancelConfirmationMessage(string message)
        {
            return ShowConfirmationMessage(message, false);
        }

        /// <summary>
        /// The value is the next line of the input; cancelled at the end of the input.
        /// </summary>
        public Android.App.Result ShowSecureValuePromptDialog(string title, string message, out global::IxdaZo.SecretString value, bool isPassword)
        {
            string answer = Ask(title + ": " + message);
            value = answer == null ? null : global::IxdaZo.Classes.SecretStringUtils.FromString(answer);
            return answer == null ? Android.App.Result.Canceled : Android.App.Result.Ok;
        }

        /// <summary>
        /// The answer names a button: the first cancels, the second is the first user button, any other is OK;
        /// cancelled at the end of the input.
        /// </summary>
        public Android.App.Result ShowGenericModalMessageDialog(string title, string message, DialogType dialogType, string[] buttons)
        {
            string answer = Ask(title + ": " + message + " [" + string.Join("/", buttons) + "]")?.Trim();
            int index = answer == null ? 0 : Array.FindIndex(buttons, b => string.Equals(b, answer, StringComparison.OrdinalIgnoreCase));
            return index <= 0 ? Android.App.Result.Canceled : index == 1 ? Android.App.Result.FirstUser : Android.App.Result.Ok;
        }

        // No data-source list is drawn on the console.
        public void RefreshDataSources()
        {
        }

        /// <summary>
        /// Lists the offline changes and applies them all when confirmed.
        /// </summary>
        public bool ShowSyncOfflineChanges(System.Collections.Generic.List<OfflineChange> offlineChanges, bool refreshConnections)
        {
            foreach (var change in offlineChanges)
            {
                output.WriteLine("Offline {0}: {1}", change.Offline.OfflineAction, change.Offline.Name);
            }

            if (!ShowConfirmationMessage("Apply the offline changes to the data source?", true))
            {
                return false;
            }

            offlineChanges.ForEach(change => change.Accept = true);
            return true;
        }

        public void ShowDiagnoseSQLiteOfflineCache(BaseConnectionDataSource dataSource, bool showDetails)
        {
            dataSource.OfflineEngine.PerformCacheAnalysis(output.WriteLine);
        }

        public void ShowDiagnoseMCDFOfflineCache(BaseConnectionDataSource dataSource)
        {
            dataSource.OfflineEngine.PerformCacheAnalysis(output.WriteLine);
        }

        public OfflinePasswordResult ShowOfflinePassword(string message, bool confirm)
        {
            string password = Ask(string.IsNullOrEmpty(message) ? "Offline password:" : message);
            return new OfflinePasswordResult { Canceled = password == null, Password = password };
        }

        /// <summary>
        /// The console shows no modal dialog that stays open.
        /// </summary>
        public IntPtr ModalSession => IntPtr.Zero;

        /// <summary>
        /// The message given, else the exception's.
        /// </summary>
        public DialogResult ShowUnableToConnectToDataSource(BaseConnectionDataSource dataSource, Exception exception, string message, bool allowOffline = false)
        {
            return ShowUnableToConnectToDataSource(dataSource, message ?? exception?.Message, allowOffline);
        }

        public void ShowRequiredInstall(string message, string path)
        {
            output.WriteLine("{0} ({1})", message, path);
        }

        /// <summary>
        /// The Dropbox access token is the answer; empty at the end of the input.
        /// </summary>
        public string GetDropboxAccessToken(string apiKey)
        {
            return Ask("Dropbox access token for " + apiKey) ?? string.Empty;
        }

        public bool ShowErrorDetailMessage(Exception exception)
        {
            output.WriteLine("Error: " + exception);
            return true;
        }

        /// <summary>
        /// The pack screen of the current data source: its name and the number of its entries.
        /// </summary>
        public void ShowPackDataSource()
        {
            var dataSource = Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource;
            output.WriteLine("Pack data source: " + (dataSource == null ? "(none)" : dataSource.Name + ", " + Daldevel.RemoteDesktopManager.Managers.ConnectionManager.Connections.Length + " entries"));
        }

        public DialogResult ShowYesNoCancelMessage(object owner, string message, string yesText, string noText, string cancelText, string details)
        {
            return ShowYesNoCancelMessage(owner, message, yesText, noText);
        }

        public string GetAccessDeniedMessage(CanSaveResult result, bool add)
        {
            return string.Format("Access denied: you may not {0} entries here.", add ? "add" : "edit");
        }

        /// <summary>
        /// The answer's first letter: s skips, o overwrites, d duplicates (a second letter a applies it to all); cancel
        /// for any other answer or at the end of the input.
        /// </summary>
        public DuplicateAction ShowDuplicateActionMessage(string message, bool multiple)
        {
            string answer = Ask(message + (multiple ? " [s/sa: skip (all), o/oa: overwrite (all), d/da: duplicate (all), other: cancel]" : " [s: skip, o: overwrite, d: duplicate, other: cancel]"))?.Trim().ToLowerInvariant();
            bool all = multiple && answer != null && answer.Length > 1 && answer[1] == 'a';
            switch (string.IsNullOrEmpty(answer) ? ' ' : answer[0])
            {
                case 's':
                    return all ? DuplicateAction.SkipAll : DuplicateAction.Skip;
                case 'o':
                    return all ? DuplicateAction.OverwriteAll : DuplicateAction.Overwrite;
                case 'd':
                    return all ? DuplicateAction.DuplicateAll : DuplicateAction.Duplicate;
                default:
                    return DuplicateAction.Cancel;
            }
        }

        /// <summary>
        /// The master key is the answer; cancelled at the end of the input.
        /// </summary>
        public XmlMasterKeyLoginResult ShowXmlMasteyKeyLogin()
        {
            string key = Ask("Master key:");
            return new XmlMasterKeyLoginResult { Canceled = key == null, MasterKey = key };
        }

        public void ShowWaitProgress(string message, int maximum, Action<IWaitProgress> action)
        {
            output.WriteLine(message);
            action(new ConsoleWaitProgress(output, maximum));
        }

        public void ShowWaitingForVPN(int seconds)
        {
            output.WriteLine("Waiting {0} s for the VPN", seconds);
            Thread.Sleep(seconds * 1000);
        }

        /// <summary>
        /// "y" closes the VPN, "l" asks again later, anything else keeps it open.
        /// </summary>
        public DialogResult ShowVPNAutocloseConfirmation(Connection connection)
        {
            string answer = Ask(string.Format("Close the VPN of {0} (y), ask later (l) or keep it:", connection.Name))?.Trim();
            return answer == "y" ? DialogResult.OK : answer == "l" ? DialogResult.None : DialogResult.Cancel;
        }

        public bool PromptBeforeConnectionMessage(ConnectionEvents events)
        {
            return ShowConfirmationMessage(events.BeforeConnectionPromptMessage, true);
        }

        /// <summary>
        /// OK unless the answer starts with c (cancel) or the input has ended.
        /// </summary>
        public DialogResult ShowOKCancelWarningMessage(string message)
        {
            string answer = Ask("Warning: " + message + " [OK/cancel]");
            return answer == null || answer.Trim().StartsWith("c", StringComparison.OrdinalIgnoreCase) ? DialogResult.Cancel : DialogResult.OK;
        }

        /// <summary>
        /// The status message is the next line of the input (the proposed one when empty); cancelled at the end of the input.
        /// </summary>
        public ConnectionStatusMessageResult ShowConnectionStatusMessage(Connection connection, string message)
        {
            string answer = Ask(string.Format("Status message of {0} [{1}]:", connection.Name, message));
            return new ConnectionStatusMessageResult { Canceled = answer == null, Message = string.IsNullOrEmpty(answer) ? message : answer };
        }

        public BaseConnectionOverride ShowGroupOverrideView(Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode)
        {
            return AskCredentialOverride(connection, connectionOverride, overrideMode);
        }

        public BaseConnectionOverride ShowCredentialOverrideView(Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode)
        {
            return AskCredentialOverride(connection, connectionOverride, overrideMode);
        }

        public BaseConnectionOverride ShowDataEntryOverrideView(Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode)
        {
            return AskCredentialOverride(connection, connectionOverride, overrideMode);
        }

        public BaseConnectionOverride ShowConnectionOverrideView(Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode)
        {
            return AskCredentialOverride(connection, connectionOverride, overrideMode);
        }

        /// <summary>
        /// The override's credentials are the credential entry whose ID is answered; an empty answer removes the override,
        /// the end of the input cancels.
        /// </summary>
        private BaseConnectionOverride AskCredentialOverride(Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode)
        {
            string answer = Ask(string.Format("Credential entry ID overriding {0} ({1}):", connection.Name, overrideMode));
            if (answer == null)
            {
                return null;
            }

            Guid id;
            var result = connectionOverride ?? new BaseConnectionOverride();
            result.OverrideCredential = Guid.TryParse(answer.Trim(), out id);
            result.CredentialConnectionID = result.OverrideCredential ? id.ToString() : null;
            return result;
        }

        /// <summary>
        /// Ends the application: the console input is closed, so the start's command loop ends.
        /// </summary>
        public void ExitApplication()
        {
            exitRequested = true;
        }
    }
}
