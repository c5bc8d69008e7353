using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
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
            return input.ReadLine();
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

        public void ShowMessage(string message)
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
    }
}
