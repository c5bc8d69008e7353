// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
    }
}
