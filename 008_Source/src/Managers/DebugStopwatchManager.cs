using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Times a block of work and writes its duration to the debug log.
    /// </summary>
    public static class DebugStopwatchManager
    {
        public static bool IsProfilingEnabled { get; set; }

        public static IDisposable Create(string name, bool logOnlyWhenProfiling)
        {
            return Create(name, logOnlyWhenProfiling, ProfilerLevel.Normal);
        }

        public static IDisposable Create(string name, bool logOnlyWhenProfiling, ProfilerLevel level)
        {
            return new Block(name, !logOnlyWhenProfiling || IsProfilingEnabled);
        }

        private sealed class Block : IDisposable
        {
            private readonly string name;
            private readonly bool log;
            private readonly Stopwatch stopwatch = Stopwatch.StartNew();

            public Block(string name, bool log)
            {
                this.name = name;
                this.log = log;
            }

            public void Dispose()
            {
                stopwatch.Stop();
                if (log)
                {
                    LocalLogManager.InsertLog(LocalLogType.Information, string.Format("{0}: {1} ms", name, stopwatch.ElapsedMilliseconds));
                }
            }
        }
    }
}
