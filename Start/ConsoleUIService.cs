using System;
using System.IO;
using System.Threading;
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

        public void ShowWaitProgress(string message, Action action, Action completed = null)
        {
            output.WriteLine(message);
            action();
            completed?.Invoke();
        }

        public void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}
