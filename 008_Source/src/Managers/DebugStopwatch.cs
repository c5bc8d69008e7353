using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// One timed block: it can be paused and run again, and logs its duration when disposed.
    /// </summary>
    public sealed class DebugStopwatch : IDisposable
    {
        private readonly string name;
        private readonly bool log;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public DebugStopwatch(string name, bool log)
        {
            this.name = name;
            this.log = log;
        }

        public void Pause()
        {
            stopwatch.Stop();
        }

        public void Run(bool reset = false)
        {
            if (reset)
            {
                stopwatch.Reset();
            }

            stopwatch.Start();
        }

        public void Dispose()
        {
            stopwatch.Stop();
            if (log)
            {
                LocalLogManager.InsertLog(LocalLogType.Information, string.Format("{0}: {1} ms", name, stopwatch.ElapsedMilliseconds));
            }
        }

        public int Count { get; set; }
    }
}
