/*
 * Forwards the request to show the pack data source to the UI service exposed by Kernel and adds
 * no logic of its own.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PackDataSourceManager
    {
        public static void ShowPackDataSource()
        {
            UIService.ShowPackDataSource();
        }
    }
}
