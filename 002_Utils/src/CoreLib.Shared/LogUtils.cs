/*
 * Appends timestamped, level-tagged lines to one shared text file. Debug, Info, Warn and the Error
 * overloads all pass their text to LogMessage. LogMessage gets the path from LogFileName, so a
 * path set before the first write is used. Otherwise a default next to the startup assembly is
 * chosen on first use. A static lock makes appends from different threads in this process run one
 * at a time.
 */
using System;
using System.IO;
using System.Reflection;

namespace Daldevel.Utils
{
    public class LogUtils
    {
        private const string EXTENSION_LOG = ".log";
        private const string LEVEL_DEBUG = "DEBUG";
        private const string LEVEL_ERROR = "ERROR";
        private const string LEVEL_INFO = "INFO";
        private const string LEVEL_WARNING = "WARNING";

        /// <summary>
        /// Null or empty means no path has been chosen yet. The getter fills it on demand, so
        /// setting it to null or empty switches back to the default at the next write.
        /// </summary>
        private static string sLogFileName;
        private static readonly object sLocker = new object();

        public static string LogFileName
        {
            get
            {
                if (String.IsNullOrEmpty(sLogFileName))
                {
                    sLogFileName = GetDefaultLogFileName();
                }
                return sLogFileName;
            }
            set
            {
                sLogFileName = value;
            }
        }

        public static void Debug(string message)
        {
            LogMessage(LEVEL_DEBUG, message);
        }

        public static void Error(Exception exception)
        {
            LogMessage(LEVEL_ERROR, exception.ToString());
        }

        public static void Error(string message)
        {
            LogMessage(LEVEL_ERROR, message);
        }

        public static void Error(string message, Exception exception)
        {
            LogMessage(LEVEL_ERROR, message + "\r\n" + exception);
        }

        public static string GetDefaultLogFileName()
        {
            // For example, an entry assembly at C:\app\Tool.exe gives C:\app\Tool.log. The
            // executing assembly is used when there is no entry assembly.
            var module = Assembly.GetEntryAssembly();
            if (module == null)
            {
                module = Assembly.GetExecutingAssembly();
            }
            return Path.ChangeExtension(module.Location, EXTENSION_LOG);
        }

        public static void Info(string message)
        {
            LogMessage(LEVEL_INFO, message);
        }

        public static void Warn(string message)
        {
            LogMessage(LEVEL_WARNING, message);
        }

        private static void LogMessage(string level, string message)
        {
            try
            {
                lock (sLocker)
                {
                    // Date and time use the current culture's short formats, which typically leave
                    // out seconds. Only UnauthorizedAccessException is swallowed here; other I/O
                    // exceptions reach the caller.
                    File.AppendAllText(LogFileName, $"{DateTime.Now.ToShortDateString()} {DateTime.Now.ToShortTimeString()} [{level}] {message}\r\n");
                }
            }
            catch (UnauthorizedAccessException)
            {
                //can't do anything here
            }
        }
    }
}
