using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of the application kind that the entry manager calls.
    /// </summary>
    public static class ApplicationManager
    {
        public static bool IsRemoteDesktopManager => true;

        public static bool IsVault => false;

        public static ApplicationDescriptor Descriptor { get; set; } = new RemoteDesktopManagerDescriptor();

        public static string Version => typeof(ApplicationManager).Assembly.GetName().Version.ToString();
    }
}
