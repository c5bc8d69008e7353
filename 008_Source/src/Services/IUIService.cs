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

        string ShowSelectFromStringList(string icon, string title, string[] items);

        bool ShowConnectionAlreadyOpenedConfirmation(Connection connection, string userName, string openByUserName, string connectionUserName, string machineName, string openDate, string prompt, string promptHandler);

        void ExecuteEntry(Connection connection, OpenConnectionMode mode);

        void LoadAllConnectionView(bool refresh);

        void RefreshView(bool reload);

        Business.Connection ShowSelectCredentialsFromList(string group, bool selectPersonal, bool isPrivateVault);

        SystemMessageResult ShowSystemMessage(string message);

        DialogResult ShowQuestionMessage(string message, string okText, string cancelText);

        BaseConnectionDataSource SelectDataSource();

        bool ConfigureGoogleAuthenticator(TwoFactorInfo twoFactorInfo);

        ViewMode ViewMode { get; }

        bool ShowChangePassword(bool canCancel);

        SelectRepositoryResult ShowSelectRepository(Business.Entities.RepositoryEntity[] repositories);

        ISQLServerLoginResult ShowSQLServerLogin(string userName, bool userNameEditable, string database, string domain, bool integratedSecurity);

        DialogResult ShowUnableToConnectToDataSource(BaseConnectionDataSource dataSource, string error, bool allowOffline);

        ConnectionPlayList ShowLastOpenPlayList(Connection[] connections);

        IConnectionEditorResult ShowConnectionEditor(IConnectionEditorParameters parameters);

        SelectCredentialTypeResult SelectCredentialType();

        SelectTemplateResult ShowSelectTemplate(Connection[] templates, bool includeDefault = false, bool multiSelect = false);

        bool ShowOKCancelConfirmationMessage(string message);

        global::Android.App.Result ShowSecureValuePromptDialog(string title, string message, out global::IxdaZo.SecretString value, bool isPassword);

        global::Android.App.Result ShowGenericModalMessageDialog(string title, string message, DialogType dialogType, string[] buttons);
    }
}
