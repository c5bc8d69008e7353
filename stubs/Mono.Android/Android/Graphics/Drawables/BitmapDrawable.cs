// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
using Android.Runtime;

namespace Android.Graphics.Drawables
{
    [Register("android/graphics/drawable/BitmapDrawable", DoNotGenerateAcw = true)]
    public class BitmapDrawable : Java.Lang.Object
    {
    }
}
