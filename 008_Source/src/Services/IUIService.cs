using System;
using System.Windows.Forms;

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

        void ShowMessage(string message);
    }
}
