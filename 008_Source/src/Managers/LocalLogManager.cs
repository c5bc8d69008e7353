using System;
using System.IO;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The application's local log: one line per entry in a text file of the application's files folder.
    /// </summary>
    public static class LocalLogManager
    {
        private static readonly object locker = new object();

        public static string LogFileName
        {
            get { return Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "LocalLog.log"); }
        }

        public static void InsertLog(LocalLogType logType, string logMessage)
        {
            var line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}", DateTime.Now, logType,
                (logMessage ?? string.Empty).Replace("\r", " ").Replace("\n", " "));
            lock (locker)
            {
                File.AppendAllText(LogFileName, line + Environment.NewLine);
            }
        }
    }
}
