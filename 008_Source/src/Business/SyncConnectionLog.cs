using System;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The messages of a synchronization, one per line.
    /// </summary>
    public class SyncConnectionLog
    {
        private readonly StringBuilder message = new StringBuilder();

        public string Message => message.ToString();

        public void AddMessage(string text)
        {
            message.Append(text).Append(Environment.NewLine);
        }
    }
}
