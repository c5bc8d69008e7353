// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android.Text.Style
{
    public class UnderlineSpan : Java.Lang.Object
    {
    }
}
