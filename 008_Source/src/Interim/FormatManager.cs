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

        public static string FormatFileSize(long bytes)
        {
            if (bytes == 0)
            {
                return "0" + " " + Properties.UIResources.lblByte;
            }

            if (bytes > 1024 * 1024 * 1024)
            {
                return (bytes / (1024f * 1024 * 1024)).ToString("0.00") + " " + Properties.UIResources.lblGB;
            }
            else if (bytes > 1024 * 1024)
            {
                return (bytes / (1024f * 1024)).ToString("0.00") + " " + Properties.UIResources.lblMB;
            }
            else if (bytes > 1024)
            {
                return (bytes / 1024f).ToString("0.00") + " " + Properties.UIResources.lblKB;
            }

            return bytes + " " + Properties.UIResources.lblBytes;
        }
    }
}
