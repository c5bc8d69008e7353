using Android.Content;
using Android.Widget;

namespace Daldevel.Utils
{
    public static class UIUtils
    {
        public static void ShowToast(Context context, string message, ToastLength length)
        {
            Toast.MakeText(context, message, length).Show();
        }
    }
}
