using System.IO;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Start
{
    /// <summary>
    /// The status notices, written to the console output.
    /// </summary>
    public sealed class ConsoleUserNotificationService : IUserNotificationService
    {
        private readonly TextWriter output;

        public ConsoleUserNotificationService(TextWriter output)
        {
            this.output = output;
        }

        public string ServiceName => "User Notification Service";

        public void ShowStatusToolTip(string title, string text, object icon)
        {
            output.WriteLine(string.IsNullOrEmpty(title) ? text : title + ": " + text);
        }
    }
}
