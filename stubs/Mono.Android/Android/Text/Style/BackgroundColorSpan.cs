// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using Android.Graphics;

namespace Android.Text.Style
{
    public class BackgroundColorSpan : Java.Lang.Object
    {
        public BackgroundColorSpan(Color color)
        {
            BackgroundColor = color;
        }

        public int BackgroundColor { get; }
    }
}
