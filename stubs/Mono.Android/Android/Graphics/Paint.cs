// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android.Graphics
{
    // The paint of a text view: its text size and face; widths are measured on a fixed advance of 0.6 em per char,
    // the width of the monospace face.
    public class Paint : Java.Lang.Object
    {
        public float TextSize { get; set; }

        public Typeface Typeface { get; set; }

        public float MeasureText(string text)
        {
            return (text ?? string.Empty).Length * TextSize * 0.6f;
        }
    }
}
