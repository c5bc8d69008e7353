// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using Android.Graphics;

namespace Android.Text.Style
{
    public class StyleSpan : Java.Lang.Object
    {
        public StyleSpan(TypefaceStyle style)
        {
            Style = style;
        }

        public TypefaceStyle Style { get; }
    }
}
