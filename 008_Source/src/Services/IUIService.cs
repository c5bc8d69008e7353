using System;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The user interface of the host: messages, questions and progress.
    /// </summary>
    public interface IUIService
    {
        bool Initialized { get; }

        bool ShowErrorMessage(string message, bool showDetails = false);

        void ShowValidationMessage(string message);

        void ShowWaitProgress(string message, Action action, Action completed = null);

        void Sleep(int milliseconds);

        DialogResult ShowYesNoQuestionMessage(string message);

        DialogResult ShowYesNoCancelMessage(object owner, string message, string yesText, string noText);

        IMainForm FrmMain { get; }

        void ShowMessage(string message);

        void ShowWarningMessage(string message, bool showDetails = false);

        bool ShowConfirmationMessage(string message, bool defaultYes = false);

        bool ShowFeatureNotSupported(string message = null);

        bool ShowExpiredSubscriptionMessage();

        UserLoginResult ShowUserLogin(string userName, string domain, string password);

        string ShowTextFieldSheetAlert(string title, string text, Func<string, bool> validate, string placeholder, bool isPassword);

        TwoFactorLoginResult ShowGoogleAuthenticatorLogin(string title);

        TwoFactorLoginResult ShowYubikeyLogin();

        VaultLoginResult ShowLastPassLogin(string accountName);

        SelectVaultEntryResult ShowSelectLastPassEntry(CredentialsConnection credentials);

        VaultLoginResult ShowPasswordBoxLogin(string accountName);

        SelectVaultEntryResult ShowSelectPasswordBoxEntry(CredentialsConnection credentials);

        SelectVaultEntryResult ShowSelectZohoVaultEntry(CredentialsConnection credentials);

        SelectVaultEntryResult ShowSelectStickyPasswordEntry(CredentialsConnection credentials);

        string ShowSelectFromStringList(string icon, string title, string[] items);

        bool ShowConnectionAlreadyOpenedConfirmation(Connection connection, string userName, string openByUserName, string connectionUserName, string machineName, string openDate, string prompt, string promptHandler);

        void ExecuteEntry(Connection connection, OpenConnectionMode mode);

        void LoadAllConnectionView(bool refresh);

        void RefreshView(bool reload = false);

        Business.Connection ShowSelectCredentialsFromList(string group, bool selectPersonal, bool isPrivateVault);

        SystemMessageResult ShowSystemMessage(string message);

        DialogResult ShowQuestionMessage(string message, string okText, string cancelText);

        BaseConnectionDataSource SelectDataSource();

        bool ConfigureGoogleAuthenticator(TwoFactorInfo twoFactorInfo);

        ViewMode ViewMode { get; }

        void Invoke(Action action);

        bool ShowErrorMessage(string message, Business.Entities.BaseResultEntity result, bool showDetails);

        IRDMSLoginResult ShowRDMSLogin(string userName, string password, bool promptForPassword, bool allowOffline);

        IRDMS2FLoginResult ShowRDMSTwoFactorLogin(TwoFactorInfo twoFactorInfo, bool allowOffline, bool required, bool firstAttempt);

        Business.Entities.DuoDevice SelectDuoDevice(Business.Entities.DuoDevice[] devices);

        IDuoAuthenticationResult ShowDuoAuthenticationLogin(Business.Entities.DuoDevice device, TwoFactorUsageMode mode, string userName, Func<Business.Entities.DuoCapability, string, string, Business.Entities.RDMSLoginInfo> login);

        bool ConfigureGoogleAuthenticatorPreconfigured(TwoFactorInfo twoFactorInfo, string accountName);

        bool ConfigureYubikeyPreconfigured(TwoFactorInfo twoFactorInfo);

        bool ConfigureEmailAuthenticatorPreconfigured(TwoFactorInfo twoFactorInfo, string email, SecuritySubDataSource security, Guid userID);

        bool ConfigureSmsPreconfigured(TwoFactorInfo twoFactorInfo, bool twilioActivated);

        bool ConfigureAzureMFAPreconfigured(TwoFactorInfo twoFactorInfo);

        bool ConfigureDuoPreconfigured(TwoFactorInfo twoFactorInfo, BaseConnectionDataSource dataSource, TwoFactorUsageMode mode, SecuritySubDataSource security);

        bool ShowChangePassword(bool canCancel);

        SelectRepositoryResult ShowSelectRepository(Business.Entities.RepositoryEntity[] repositories);

        ISQLServerLoginResult ShowSQLServerLogin(string userName, bool userNameEditable, string database, string domain, bool integratedSecurity);

        DialogResult ShowUnableToConnectToDataSource(BaseConnectionDataSource dataSource, string error, bool allowOffline);

        bool MainFormCreated { get; }

        void RefreshNavigationToolbar();

        void ShowRDMOExpiredSubscriptionMessage(string message);

        IRDMOLoginResult ShowRDMOLogin(string email, string password, bool showAutomaticSignIn = false);

        Business.Entities.EmailInfo ShowRDMOSendDBSchemaMessageView(Business.Entities.EmailInfo emailInfo, string body, IWindow window);

        ConnectionPlayList ShowLastOpenPlayList(Connection[] connections);

        IConnectionEditorResult ShowConnectionEditor(IConnectionEditorParameters parameters);

        SelectCredentialTypeResult SelectCredentialType();

        SelectTemplateResult ShowSelectTemplate(Connection[] templates, bool includeDefault = false, bool multiSelect = false);

        bool ShowOKCancelConfirmationMessage(string message);

        global::Android.App.Result ShowSecureValuePromptDialog(string title, string message, out global::IxdaZo.SecretString value, bool isPassword);

        global::Android.App.Result ShowGenericModalMessageDialog(string title, string message, DialogType dialogType, string[] buttons);

        void RefreshDataSources();

        bool ShowSyncOfflineChanges(System.Collections.Generic.List<OfflineChange> offlineChanges, bool refreshConnections);

        void ShowDiagnoseSQLiteOfflineCache(BaseConnectionDataSource dataSource, bool showDetails);

        void ShowDiagnoseMCDFOfflineCache(BaseConnectionDataSource dataSource);

        OfflinePasswordResult ShowOfflinePassword(string message, bool confirm);

        /// <summary>
        /// The modal dialog being shown (zero when none).
        /// </summary>
        System.IntPtr ModalSession { get; }

        DialogResult ShowUnableToConnectToDataSource(BaseConnectionDataSource dataSource, System.Exception exception, string message, bool allowOffline = false);

        /// <summary>
        /// Says that a program must be installed for the feature, and where it is looked for.
        /// </summary>
        void ShowRequiredInstall(string message, string path);

        string GetDropboxAccessToken(string apiKey);

        bool ShowErrorDetailMessage(System.Exception exception);

        void ShowPackDataSource();
        DialogResult ShowYesNoCancelMessage(object owner, string message, string yesText, string noText, string cancelText, string details);

        string GetAccessDeniedMessage(CanSaveResult result, bool add);

        DuplicateAction ShowDuplicateActionMessage(string message, bool multiple);

        XmlMasterKeyLoginResult ShowXmlMasteyKeyLogin();

        void ShowWaitProgress(string message, int maximum, Action<IWaitProgress> action);

        /// <summary>
        /// Waits the given seconds for the VPN to come up, showing the wait.
        /// </summary>
        void ShowWaitingForVPN(int seconds);

        /// <summary>
        /// Asks whether the VPN of the entry, open for its time limit, is closed: OK closes it, None asks again later,
        /// Cancel keeps it open.
        /// </summary>
        DialogResult ShowVPNAutocloseConfirmation(Connection connection);

        bool PromptBeforeConnectionMessage(Business.ConnectionEvents events);

        System.Windows.Forms.DialogResult ShowOKCancelWarningMessage(string message);

        ConnectionStatusMessageResult ShowConnectionStatusMessage(Business.Connection connection, string message);

        BaseConnectionOverride ShowGroupOverrideView(Business.Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode);

        BaseConnectionOverride ShowCredentialOverrideView(Business.Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode);

        BaseConnectionOverride ShowDataEntryOverrideView(Business.Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode);

        BaseConnectionOverride ShowConnectionOverrideView(Business.Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode);

        void ExitApplication();
    }
}
