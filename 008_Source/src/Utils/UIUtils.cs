using Android.Widget;

namespace Daldevel.Utils
{
    /// <summary>
    /// Small user-interface helpers over the Android host.
    /// </summary>
    public static class UIUtils
    {
        /// <summary>
        /// Shows a short message over the application.
        /// </summary>
        public static void ShowToast(string message, ToastLength length)
        {
            Toast.MakeText(global::Android.App.Application.Context, message, length).Show();
        }
    }
}
