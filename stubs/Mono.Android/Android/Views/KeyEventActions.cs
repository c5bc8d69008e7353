// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android.Views
{
    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
        Multiple = 2,
    }
}
