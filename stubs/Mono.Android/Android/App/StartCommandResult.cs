// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android.App
{
    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }
}
