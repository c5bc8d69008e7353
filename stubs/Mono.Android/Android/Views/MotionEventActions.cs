// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }
}
