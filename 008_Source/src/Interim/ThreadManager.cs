using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of the UI thread (VaultClientAndroid/Managers/ThreadManager.cs) that the entry manager calls.
    /// </summary>
    public static class ThreadManager
    {
        public static void Invoke(Action action, bool force = false)
        {
            action();
        }
    }
}
