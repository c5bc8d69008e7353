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

        /// <summary>
        /// The entry's own large image, by its image name (a name without the "Large" suffix gets it).
        /// </summary>
        public static Core.Graphics.IImage GetLargeImage(Connection connection)
        {
            if (connection == null || string.IsNullOrWhiteSpace(connection.ImageName))
            {
                return null;
            }

            return Core.Graphics.Image.ImageNamed(connection.ImageName.EndsWith("Large") ? connection.ImageName : connection.ImageName + "Large");
        }
    }
}
