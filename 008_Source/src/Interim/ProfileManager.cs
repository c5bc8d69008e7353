using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of the profiler log (Core/Managers/ProfileManager.cs) that the entry manager calls.
    /// </summary>
    public static class ProfileManager
    {
        public static void LogDebug(string text, ProfilerLevel level = ProfilerLevel.Detailed)
        {
            LogManager.LogDebug(text, DebugLevel.Information, false);
        }
    }
}
