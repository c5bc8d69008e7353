/*
 * Keeps a static list of connections and answers whether a given connection is in it.
 */
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.Services.Android
{
    internal static class ApplicationPaths
    {
        private static readonly List<Connection> AvailablePaths = new List<Connection>();

        public static Connection[] AvailablePathsArray => AvailablePaths.ToArray();

        /// <summary>
        /// Null never matches. A connection matches when its ID equals that of any listed
        /// connection, so a different instance with the same ID also counts; the loop runs over an
        /// array copy of the list.
        /// </summary>
        public static bool IsAvailablePath(Connection path)
        {
            if (path == null)
            {
                return false;
            }
            foreach (Connection availablePath in AvailablePathsArray)
            {
                if (availablePath.ID == path.ID)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
