// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using Android.Graphics;

namespace Android.Text.Style
{
    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Color color)
        {
            ForegroundColor = color;
        }

        public int ForegroundColor { get; }
    }
}
