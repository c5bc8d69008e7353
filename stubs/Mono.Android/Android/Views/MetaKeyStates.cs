// Stands in for the Android host (Xamarin.Android / Mono.Android) that the app runs on.
namespace Android.Views
{
    public enum MetaKeyStates
    {
        None = 0,
        ShiftOn = 1,
        CtrlOn = 4096,
    }
}
