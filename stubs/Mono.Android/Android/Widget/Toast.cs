// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using Android.Content;

namespace Android.Widget
{
    // A short message shown over the app: here its text goes to the host's log (the console).
    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Android.Util.Log.Debug("Toast", text);
        }
    }
}
