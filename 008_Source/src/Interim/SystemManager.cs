using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of the system information that the entry manager calls.
    /// </summary>
    public static class SystemManager
    {
        public static string RunningArchitectureBit => Environment.Is64BitProcess ? "64" : "32";

        public static string AssemblyVersion => typeof(SystemManager).Assembly.GetName().Version.ToString();
    }
}
