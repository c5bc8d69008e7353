// Stands in for the Android host (Xamarin.Android's Mono.Android): Android API levels.
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        N = 24
    }
}
