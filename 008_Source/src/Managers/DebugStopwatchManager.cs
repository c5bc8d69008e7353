using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Times a block of work and writes its duration to the debug log.
    /// </summary>
    public static class DebugStopwatchManager
    {
        public static bool IsProfilingEnabled { get; set; }

        public static DebugStopwatch Create(string name = null, bool logOnlyWhenProfiling = true, ProfilerLevel priority = ProfilerLevel.Normal)
        {
            return new DebugStopwatch(name, !logOnlyWhenProfiling || IsProfilingEnabled);
        }

        public static DebugStopwatch Create(string name, DebugStopwatch parent, bool logOnlyWhenProfiling, bool running, ProfilerLevel priority = ProfilerLevel.Normal)
        {
            var stopwatch = Create(name, logOnlyWhenProfiling, priority);
            if (!running)
            {
                stopwatch.Pause();
            }

            return stopwatch;
        }

        public static string IndentMessage(string message, params object[] values)
        {
            if (values.Length == 0)
            {
                return "    " + message;
            }

            return "    " + (message != null && message.Contains("{0}") ? string.Format(message, values) : message + string.Join(" ", values));
        }

        public static string AppendThreadId(string message)
        {
            return string.Format("{0} [thread {1}]", message, System.Threading.Thread.CurrentThread.ManagedThreadId);
        }
    }
}
