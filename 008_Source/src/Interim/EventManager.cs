using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of EventManager (Products/Android/Core/Managers/EventManager.Android.cs) that the entry manager calls.
    /// </summary>
    public static class EventManager
    {
        public static bool ExecuteOnConnectionInit(Connection connection)
        {
            return true;
        }

        public static bool ExecuteOnBeforeConnect(Connection connection)
        {
            return true;
        }

        public static bool ExecuteOnAfterConnect(Connection connection)
        {
            return true;
        }
    }
}
