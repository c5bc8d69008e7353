// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android.Widget
{
    public enum ToastLength
    {
        Short,
        Long
    }
}
