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

        /// <summary>
        /// Shows a message over the given activity (over the application when there is none).
        /// </summary>
        public static void ShowToast(global::Android.Content.Context context, string message, ToastLength length)
        {
            Toast.MakeText(context ?? global::Android.App.Application.Context, message, length).Show();
        }
    }
}
