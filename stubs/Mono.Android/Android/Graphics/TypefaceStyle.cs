// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android.Graphics
{
    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }
}
