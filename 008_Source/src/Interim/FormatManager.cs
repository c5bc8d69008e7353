using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of the formats (RemoteDesktopManager.Android.Shared/Managers/FormatManager.cs) that the entry manager calls.
    /// </summary>
    public static class FormatManager
    {
        public static string GetDateTimeFormat(bool longDateFormat = false, bool longTimeFormat = false)
        {
            return "g";
        }
    }
}
