using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The members of the icon cache that the entry manager calls.
    /// </summary>
    public static class ImageManager
    {
        public static void LoadConnectionImages(Connection[] connections)
        {
        }

        public static void LoadConnectionImagesAddHoc(Connection[] connections)
        {
        }
    }
}
