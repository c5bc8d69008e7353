// Stands in for the Android host's Android.Widget.ToastLength: how long a toast stays on the screen.
namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }
}
